// The host's stand-in for the game's two scene files: each scene's objects built in code, in the
// order the scene starts them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public const int SaveSlotCount = 3;

	public static void Register()
	{
		Engine.RegisterScene("Start", BuildStart);
		Engine.RegisterScene("Game", GameScene.Build);
	}

	/// <summary>The title screen: the save slots, the start/delete/share buttons, the real-name check.</summary>
	public static void BuildStart()
	{
		GameObject root = new GameObject("UI Root");
		TitleControl title = Inspector.Make<TitleControl>("Title", root.transform);
		GameObject slots = Inspector.Child(root.transform, "SaveSlots");
		title._save_slots = slots;
		List<Component> made = new List<Component> { title };
		for (int i = 0; i < SaveSlotCount; i++) {
			SaveSlotControl slot = Inspector.Make<SaveSlotControl>("SaveSlot" + i, slots.transform);
			slot._save_slot_index = i;
			made.Add(slot);
		}
		Chenmi chenmi = Inspector.Make<Chenmi>("Chenmi", root.transform);
		ChenMiUI chenmiUI = Inspector.Make<ChenMiUI>("ChenMiUI", root.transform);
		AntiAddiction(root.transform, chenmi, chenmiUI);
		PluginManager plugin = Inspector.Make<PluginManager>("PluginManager", root.transform);
		made.Add(chenmi);
		made.Add(chenmiUI);
		made.Add(plugin);
		foreach (Component c in made) {
			Inspector.Fill(c);
		}
	}

	/// <summary>
	/// The anti-addiction check's dialogs: the real-name notice that opens 5 s after the start for
	/// a player without an ID, the real-name form with its two inputs, and the age lock (Chenmi)
	/// over them.
	/// </summary>
	public static ChenMiUI AntiAddiction(Transform root, Chenmi chenmi, ChenMiUI chenmiUI)
	{
		chenmiUI._chenmi_control = chenmi;
		chenmiUI._tip_obj = Prefabs.Tip();
		chenmiUI._fangchenmi_dlg = Dialog(root, "FangChenMiDlg");
		chenmiUI._editinfo_dlg = Dialog(root, "EditInfoDlg");
		chenmiUI._realname = Inspector.Make<UIInput>("RealName", chenmiUI._editinfo_dlg.transform);
		chenmiUI._shenfenzheng = Inspector.Make<UIInput>("ShenFenZheng", chenmiUI._editinfo_dlg.transform);
		foreach (UIInput input in new[] { chenmiUI._realname, chenmiUI._shenfenzheng }) {
			input.label = Inspector.Make<UILabel>("Label", input.transform);
		}
		// The age lock is over everything; the check's dialogs are above all others.
		chenmi._dlg = Dialog(root, "ChenmiDlg");
		chenmi._desc = Inspector.Make<UILabel>("Desc", chenmi._dlg.transform);
		foreach (GameObject dialog in new[] { chenmiUI._fangchenmi_dlg, chenmiUI._editinfo_dlg, chenmi._dlg }) {
			dialog.GetComponent<UIPanel>().depth = 100;
		}
		return chenmiUI;
	}

	/// <summary>A modal dialog: an inactive panel the code shows, its collider taking every tap.</summary>
	public static GameObject Dialog(Transform parent, string name)
	{
		GameObject go = Inspector.Child(parent, name);
		go.AddComponent<UIPanel>();
		go.AddComponent<BoxCollider>();
		go.SetActive(false);
		return go;
	}
}
