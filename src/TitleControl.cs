using UnityEngine;

/// <summary>
/// Controller of the "Start" scene: starts the game in the selected save slot, deletes that slot,
/// and shares from the title screen. It also runs GlobalUtils' share coroutine in this scene.
/// </summary>
public class TitleControl : MonoBehaviour {

	public static TitleControl Instance;

	/// <summary>
	/// Parent of the save-slot buttons.
	/// </summary>
	public GameObject _save_slots;

	public TitleControl()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The selected slot is the stored current slot; it is marked used before the game scene loads.
	/// </summary>
	public void OnClickStart()
	{
		DataControl.SetupCurSaveSlot();
		Application.LoadLevel("Game");
	}

	public void OnClickDelete()
	{
		DataControl.DeleteSaveSlot(DataControl.GetCurSaveSlot());
		foreach (SaveSlotControl slot in _save_slots.GetComponentsInChildren<SaveSlotControl>())
		{
			slot.RefreshState();
		}
	}

	public void OnClickShare()
	{
		GlobalUtils.ShareToWechat(true);
	}
}
