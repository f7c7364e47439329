using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pet detail dialog: pages through the pets, makes one active, feeds bread, locks, releases, and
/// fuses two pets of the same star into one of the next star.
/// </summary>
public class SinglePetControl : MonoBehaviour {

	public static SinglePetControl Instance;

	public GameObject _single_pet_show_dlg;
	public SelectSpiritControl _pet_card;
	public UILabel _exp;
	public UILabel _detailDesc;
	public UILabel _bread_count;

	public GameObject _pet_skill_obj;
	public UIGrid _pet_skill_parent;

	public GameObject _pre_btn;
	public GameObject _next_btn;
	public GameObject _set_cur_btn;

	public UITexture _lock_state;
	public Texture2D _tex2d_lock;
	public Texture2D _tex2d_unlock;

	public GameObject _fusion_dlg;
	public GameObject _fusion_obj;
	public UIGrid _fusion_parent;

	private int _pet_index = -1;

	public SinglePetControl()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Show(int pet_index)
	{
		_pet_index = pet_index;
		TouchControl.Instance.ShowMapMoveBtns(false);
		_single_pet_show_dlg.SetActive(true);
		Refresh();
	}

	private Pet GetPet()
	{
		return MapControl.Instance.GetPetList()[_pet_index];
	}

	private void Refresh()
	{
		Pet pet = GetPet();
		_pet_card.Setup(pet, null);
		_exp.text = pet.Exp + "/" + pet.LevelUpExp();
		_detailDesc.text = pet._detailDesc;
		_bread_count.text = DataControl.Instance.GetBreadCount().ToString();

		Utils.ClearChildren(_pet_skill_parent.transform);
		foreach (var skill in pet.GetSkills())
		{
			GameObject obj = Utils.Instance.QuickInstantiate(_pet_skill_obj, _pet_skill_parent.transform);
			obj.GetComponent<PetSkillControl>().Setup(skill.Value);
		}
		_pet_skill_parent.repositionNow = true;

		_pre_btn.SetActive(_pet_index > 0);
		_next_btn.SetActive(_pet_index < MapControl.Instance.GetPetList().Count - 1);
		_set_cur_btn.SetActive(_pet_index != MapControl.Instance.GetCurPetIndex());

		if (pet._locked)
		{
			_lock_state.mainTexture = _tex2d_lock;
		}
		else
		{
			_lock_state.mainTexture = _tex2d_unlock;
		}
	}

	public void OnClickPre()
	{
		Show(_pet_index - 1);
	}

	public void OnClickNext()
	{
		Show(_pet_index + 1);
	}

	public void OnClickSetCur()
	{
		MapControl.Instance.SetCurPet(_pet_index, true);
		Refresh();
	}

	/// <summary>
	/// One bread gives the pet its exp; a pet at its highest level eats nothing.
	/// </summary>
	public void OnClickFeed()
	{
		Pet pet = GetPet();
		if (pet.Level >= pet.GetMaxLevel())
			return;
		if (DataControl.Instance.AddBread(-1))
		{
			pet.AddExp(Economicystem.GetBreadPetExp());
			// This saves the pets and shows the active pet's new level.
			MapControl.Instance.RefreshPetState();
			Refresh();
		}
	}

	public void OnClickLocked()
	{
		Pet pet = GetPet();
		pet._locked = !pet._locked;
		MapControl.Instance.RefreshPetState();
		Refresh();
	}

	public void OnClickRelease()
	{
		if (GetPet()._locked)
		{
			Utils.Instance.ShowTip(Localization.Get("tip_item_locked"), 0f);
			return;
		}
		MapControl.Instance.DropPet(_pet_index, true);
		OnClickClose();
	}

	/// <summary>
	/// Lists the other unlocked pets of the same star as cards; skills both pets have show green.
	/// Four-star pets fuse no further.
	/// </summary>
	public void OnClickFusion()
	{
		Pet pet = GetPet();
		if (pet.Star >= 4)
			return;
		_fusion_dlg.SetActive(true);
		Utils.ClearChildren(_fusion_parent.transform);
		foreach (Pet other in MapControl.Instance.GetPetList())
		{
			if (other != pet && other.Star == pet.Star && !other._locked)
			{
				GameObject obj = Utils.Instance.QuickInstantiate(_fusion_obj, _fusion_parent.transform);
				obj.GetComponent<SelectSpiritControl>().Setup(other, pet);
			}
		}
		_fusion_parent.repositionNow = true;
	}

	/// <summary>
	/// The shown pet and the selected card become one pet of the next star in the shown pet's
	/// place. The skills both had are kept; the others are drawn from either pet's skills.
	/// </summary>
	public void OnClickFusionConfirm()
	{
		Pet pet = GetPet();
		Pet other = null;
		foreach (SelectSpiritControl card in _fusion_parent.GetComponentsInChildren<SelectSpiritControl>())
		{
			if (card.GetSelected())
			{
				other = card._pet;
			}
		}
		if (other == null)
			return;

		List<PetSkill> fixed_skills = new List<PetSkill>();
		List<PetSkill> mixed_skills = new List<PetSkill>();
		foreach (var skill in pet.GetSkills())
		{
			if (other.GetSkills().ContainsKey(skill.Key))
			{
				fixed_skills.Add(skill.Value);
			}
			mixed_skills.Add(skill.Value);
		}
		foreach (var skill in other.GetSkills())
		{
			mixed_skills.Add(skill.Value);
		}
		int star = pet.Star + 1;
		Pet newpet = Pet.GeneratePet(star);
		newpet.SetFixSkill(fixed_skills, mixed_skills, star);
		// Setting the level sets up the new skills.
		newpet.Level = 1;

		MapControl.Instance.ReplacePet(_pet_index, newpet);
		int other_index = MapControl.Instance.GetPetList().IndexOf(other);
		MapControl.Instance.DropPet(other_index, false);
		_pet_index = MapControl.Instance.GetPetList().IndexOf(newpet);

		_fusion_dlg.SetActive(false);
		Refresh();
	}

	public void OnClickFusionClose()
	{
		_fusion_dlg.SetActive(false);
	}

	public void OnClickClose()
	{
		TouchControl.Instance.ShowMapMoveBtns(true);
		_fusion_dlg.SetActive(false);
		_single_pet_show_dlg.SetActive(false);
	}
}
