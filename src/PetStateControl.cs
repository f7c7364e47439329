/*
 * Shows a pet's icon and level in a slot, optionally after a delay. A click opens the pet detail
 * view, or shows a tip when the slot is empty.
 */
using UnityEngine;
using System.Collections;

public class PetStateControl : MonoBehaviour {

	public UITexture _pet_texture;
	public UITexture _bg;
	
	public UILabel _lv;
	
	Pet _pet;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Must be started as a coroutine. A null pet clears the slot. During the delay, GetPet still
	/// returns the previous pet.
	/// </summary>
	public IEnumerator Setup(Pet pet, float delay = 0){
		if(delay > 0)
			yield return new WaitForSeconds(delay);
		_pet = pet;
		if(_pet == null){
			_pet_texture.mainTexture = null;
			_lv.text = string.Empty;
		}
		else{
			_pet_texture.mainTexture = Resources.Load("Pet/" + _pet._iconName) as Texture2D;
			_lv.text = _pet.Level.ToString();
		}
	}

	public Pet GetPet(){
		return _pet;
	}
	
	public void OnClicked(){
		if(_pet == null){
			Utils.Instance.ShowTip(Localization.Get("tip_no_pet"), 0);
			return;
		}
		// Opens the view at MapControl's current pet index rather than by this slot's pet.
		SinglePetControl.Instance.Show(MapControl.Instance.GetCurPetIndex());
	}
}
