using UnityEngine;

/// <summary>
/// A person on the map. A bump runs its event and the MapControl method named in _invoke_func
/// (OpenShop, HireDaoZei, ...); _block decides whether it also stops the step. It is shown only
/// while the game progress lies within its range.
/// </summary>
public class MapNPCControl : MonoBehaviour {
	public Vector2 _pos;
	public string _invoke_func = string.Empty;
	public bool _block = true;
	// Game progress range (as int) in which the person is on the map.
	public int _min_progress = 0;
	public int _max_progress = 100;

	public MapNPCControl() {
	}

	void Start() {
		RefreshState();
	}

	void Update() {
	}

	public void RefreshState() {
		int progress = (int)DataControl.Instance._game_progress;
		gameObject.SetActive(progress >= _min_progress && progress <= _max_progress);
	}
}
