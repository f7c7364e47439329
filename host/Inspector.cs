// The host's stand-in for the values a scene file gives the inspector fields: fields that the
// scene builders leave null get a plain object of the field's type.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Inspector
{
	/// <summary>
	/// Element counts of the arrays the code indexes ("Class.field" or "field"); any other array
	/// left null is empty, as an unassigned array in the inspector is.
	/// </summary>
	public static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
		{ "_bag_frames", 3 },
		{ "_unlock_hero_btns", 8 }, { "_already_unlock_hero_btns", 8 }, { "_unlock_hero_prices", 8 },
		{ "_move_arrows", 4 }, { "_control_selections", 4 },
		{ "_dream_goto_level_lb", 3 }, { "_dream_goto_level_sel", 3 },
		{ "_battle_actions", 9 }, { "BattleAwardControl._heros", 9 },
		{ "SelectSpiritControl._star_shows", 3 }, { "SingleGuardControl._star_shows", 4 },
		{ "SingleGuardControl._skills", 6 }, { "_skill_icons", 3 }, { "_skill_names", 3 },
		{ "_stars", 5 }, { "_autobattle_skills", 5 },
	};

	/// <summary>
	/// Templates the code instantiates, by "Class.field" or "field": the components the code reads
	/// from the copies.
	/// </summary>
	public static readonly Dictionary<string, Func<GameObject>> Templates = new Dictionary<string, Func<GameObject>> {
		{ "_tip_obj", Prefabs.Tip },
		{ "_damage_value_show", Prefabs.DamageShow }, { "_damage_value_show_prefab", Prefabs.DamageShow },
		{ "_hufudrop_obj", Prefabs.ItemDrop }, { "_equipmentdrop_obj", Prefabs.ItemDrop }, { "_petdrop_obj", Prefabs.ItemDrop },
		{ "_guarddrop_obj", Prefabs.ItemDrop }, { "_breaddrop_obj", Prefabs.CountDrop }, { "_mohundrop_obj", Prefabs.CountDrop },
		{ "_expbookdrop_obj", Prefabs.CountDrop }, { "SkillBase._effect_obj", Prefabs.Effect },
		{ "_zhalan", () => Prefabs.Template("zhalan", typeof(ZhaLanAppare)) },
		{ "_tombstonePrefab", () => Prefabs.Template("tombstone", typeof(MapTombstoneControl)) },
		{ "_transport_effect", () => Prefabs.Template("transport_effect", typeof(TransportEffect)) },
		{ "_addgold_show_obj", Prefabs.LabelShow }, { "_adddiamond_show_obj", Prefabs.LabelShow },
		{ "_addexp_show_obj", Prefabs.LabelShow }, { "_addpetexp_show_obj", Prefabs.LabelShow }, { "_label_show_obj", Prefabs.LabelShow },
		{ "BagControl._item_obj", Prefabs.BagItem }, { "DeadControl._item_obj", Prefabs.BagItem }, { "ShopControl._item_obj", Prefabs.BagItem },
		{ "_equipment_show_obj", Prefabs.BagItem },
		{ "BagControl._slot_obj", () => Prefabs.Template("slot") }, { "ShopControl._slot_obj", () => Prefabs.Template("slot") },
		{ "OpenJiTanControl._item_obj", () => Prefabs.Template("jitan_item", typeof(JiTanItemControl)) },
		{ "SelectHeroControl._item_prefab", () => Prefabs.Template("select_hero_item", typeof(SelectHeroSingleItem)) },
		{ "ZhanglaoControl._hero_prefab", () => Prefabs.Template("recover_hero", typeof(RecoverHeroSingle)) },
		{ "TeamSettingControl._hero_select_obj", () => Prefabs.Template("hero_select", typeof(HeroSelectControl)) },
		{ "TransportControl._target_obj", () => Prefabs.Template("transport_target", typeof(TransportTargetControl)) },
		{ "_skill_item_obj", () => Prefabs.Template("skill_item", typeof(SkillItemControl)) },
		{ "_auto_battle_skill_item_obj", () => Prefabs.Template("auto_battle_skill_item", typeof(SkillItemControl)) },
		{ "_equipment_select_obj", () => Prefabs.Template("equipment_select", typeof(EquipmentItemControl)) },
		{ "_attr_detail_obj", Prefabs.AttrDetail }, { "_attr_detail_obj_en", Prefabs.AttrDetail },
		{ "_pet_skill_obj", () => Prefabs.Template("pet_skill", typeof(PetSkillControl)) },
		{ "_fusion_obj", () => Prefabs.Template("fusion", typeof(SelectSpiritControl)) },
		{ "_map_kill_effect", () => Prefabs.Template("map_kill_effect") }, { "_p2_effect", () => Prefabs.Template("p2_effect") },
		{ "_eat_bread_effect", () => Prefabs.Template("eat_bread_effect") }, { "_use_expbook_effect", () => Prefabs.Template("use_expbook_effect") },
		{ "_addgold_obj", () => Prefabs.Template("addgold") }, { "_addexp_obj", () => Prefabs.Template("addexp") },
		{ "_addpetexp_obj", () => Prefabs.Template("addpetexp") }, { "_over_obj", () => Prefabs.Template("over") },
	};

	/// <summary>
	/// Widgets the code shows and hides with another object than the component's first dialog
	/// ("Class.field" -> the GameObject field they go under).
	/// </summary>
	public static readonly Dictionary<string, string> Placements = new Dictionary<string, string> {
		{ "DreamControl._dream_dead_title", "_dream_dead_dlg" }, { "DreamControl._dream_dead_level_count", "_dream_dead_dlg" },
		{ "DreamControl._dream_dead_kill_count", "_dream_dead_dlg" }, { "DreamControl._dream_goto_level_lb", "_dream_goto_level_dlg" },
		{ "TeamInfoControl._reborn_cost", "_reborn" },
		{ "TeamInfoControl._hero_detail_title", "_hero_detail_dlg" }, { "TeamInfoControl._hero_detail_img", "_hero_detail_dlg" },
		{ "TeamInfoControl._skill_info_name", "_skill_info_dlg" }, { "TeamInfoControl._skill_info_desc", "_skill_info_dlg" },
		{ "TeamInfoControl._skill_info_level", "_skill_info_dlg" }, { "TeamInfoControl._skill_info_upgrade_btn", "_skill_info_dlg" },
		{ "TeamInfoControl._skill_info_upgrade_btn_lb", "_skill_info_dlg" }, { "TeamInfoControl._skill_info_icon", "_skill_info_dlg" },
		{ "EquipmentItemControl._buy_price", "_btn_buy" }, { "EquipmentItemControl._sell_price", "_btn_sell" },
		{ "EquipmentItemControl._levelup_price", "_btn_levelup" },
		{ "SingleHuFuControl._unlock_price", "_unlock_btn" }, { "SinglePetControl._fusion_parent", "_fusion_dlg" },
		{ "SingleGuardControl._equipment_select_parent", "_equipment_select_dlg" },
		{ "Utils._purchase_lable", "_purchase_panel" }, { "Utils._purchase_state", "_purchase_panel" }, { "Utils._purchase_btn", "_purchase_panel" },
		{ "DreamControl._dream_dead_wake_btn", "_dream_dead_dlg" }, { "DreamControl._dream_dead_over_btn", "_dream_dead_dlg" },
		{ "TeamInfoControl._reborn", "_teaminfo_dlg" }, { "TeamInfoControl._auto_battle_skill_item_parent", "_auto_cast_setting_dlg" },
		{ "TeamInfoControl._autobattle_skills", "_auto_cast_setting_dlg" }, { "SingleGuardControl._equip_btn", "_equip_btn_go" },
		{ "BagControl._bat_sell_btns", "_bag_page" }, { "DiamondStoreControl._free_diamond_waiting", "_free_diamond_dlg" },
	};

	/// <summary>
	/// Fills every serialized field of the component that is still null: a GameObject field gets
	/// an inactive child (dialogs and panels are shown by the code), a component field gets a
	/// child carrying that component (a manager the scene already holds is used instead), a
	/// texture a blank one, a string an empty one, an array its elements, a template a prefab.
	/// Children that get a component are themselves filled, a few levels deep.
	/// The widgets and parents made for a component that owns a dialog ("_dlg" or "_page", or the
	/// one given) go in that dialog, so they are seen while it is open; those in Placements go
	/// under their own object, made first.
	/// </summary>
	public static void Fill(Component component, int depth = 0, Transform dialog = null)
	{
		List<FieldInfo> fields = new List<FieldInfo>();
		for (Type type = component.GetType(); type != null && type.Assembly == typeof(DataControl).Assembly; type = type.BaseType) {
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null) {
					fields.Add(field);
				}
			}
		}
		// The dialog, if any, is the first GameObject field; it is made first.
		FieldInfo dialogField = fields.Find(f => f.FieldType == typeof(GameObject));
		if (dialogField != null && !(dialogField.Name.EndsWith("_dlg") || dialogField.Name.EndsWith("_page") || dialogField.Name.EndsWith("Dlg"))) {
			dialogField = null;
		}
		if (dialogField != null) {
			fields.Remove(dialogField);
			fields.Insert(0, dialogField);
		}
		// Placed widgets come after the objects they go under.
		List<FieldInfo> placed = fields.FindAll(f => Placements.ContainsKey(component.GetType().Name + "." + f.Name));
		fields.RemoveAll(placed.Contains);
		fields.AddRange(placed);
		Transform parent = dialog != null ? dialog : component.transform;
		if (dialog == null && dialogField != null && dialogField.GetValue(component) as GameObject != null) {
			parent = ((GameObject)dialogField.GetValue(component)).transform;
		}
		foreach (FieldInfo field in fields) {
			object value = field.GetValue(component);
			if (value is UnityEngine.Object && (UnityEngine.Object)value != null) {
				continue;
			}
			if (value != null && !(value is UnityEngine.Object)) {
				continue;
			}
			// A button (a GameObject "..._btn") is a widget of the dialog too.
			bool widget = field.FieldType != typeof(GameObject) && !field.FieldType.IsArray || field.FieldType.IsArray && field.FieldType.GetElementType() != typeof(GameObject)
				|| field.FieldType == typeof(GameObject) && (field.Name.EndsWith("_btn") || field.Name.Contains("_btn_"));
			Transform at = widget ? parent : component.transform;
			string host;
			if (Placements.TryGetValue(component.GetType().Name + "." + field.Name, out host)) {
				GameObject under = fields.Find(f => f.Name == host).GetValue(component) as GameObject;
				if (under != null) {
					at = under.transform;
				}
			}
			object made = MakeField(component.GetType(), field, at, depth);
			if (made != null) {
				field.SetValue(component, made);
			}
			if (made != null && depth == 0 && dialog == null && field == dialogField && ((GameObject)made).transform.parent == component.transform) {
				parent = ((GameObject)made).transform;
			}
		}
	}

	static object MakeField(Type owner, FieldInfo field, Transform parent, int depth)
	{
		Type type = field.FieldType;
		string name = field.Name;
		if (type == typeof(string)) {
			return string.Empty;
		}
		Func<GameObject> template;
		if (type == typeof(GameObject) && (Templates.TryGetValue(owner.Name + "." + name, out template) || Templates.TryGetValue(name, out template))) {
			return template();
		}
		if (type.IsArray) {
			int count;
			if (!Counts.TryGetValue(owner.Name + "." + name, out count) && !Counts.TryGetValue(name, out count)) {
				count = 0;
			}
			Type element = type.GetElementType();
			Array array = Array.CreateInstance(element, count);
			for (int i = 0; i < count; i++) {
				array.SetValue(Make(element, name + i, parent, depth), i);
			}
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
			return Activator.CreateInstance(type);
		}
		return Make(type, name, parent, depth);
	}

	static object Make(Type type, string name, Transform parent, int depth)
	{
		if (type == typeof(GameObject)) {
			if (name.EndsWith("_dlg") || name.EndsWith("_page") || name.EndsWith("Dlg")) {
				return Scenes.Dialog(parent, name);
			}
			GameObject go = Child(parent, name);
			go.SetActive(false);
			return go;
		}
		if (type == typeof(Transform)) {
			return Child(parent, name).transform;
		}
		if (type == typeof(Texture2D) || type == typeof(Texture)) {
			return new Texture2D(4, 4);
		}
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) {
			FieldInfo instance = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
			if (instance != null && instance.GetValue(null) is Component && (Component)instance.GetValue(null) != null) {
				return instance.GetValue(null);
			}
			if (depth >= 3 || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) {
				return null;
			}
			// A holder between the owner and the component, so code that hides a widget's parent
			// hides only that widget.
			GameObject holder = Child(parent, name);
			if (type == typeof(UIGrid) || type == typeof(UITable)) {
				// A grid or table sits in its scroll view.
				holder.AddComponent<UIScrollView>();
			}
			Component made = Add(Child(holder.transform, name), type);
			if (typeof(UIWidget).IsAssignableFrom(type) && name.Contains("_btn")) {
				// A button's widget carries the button and its collider.
				made.gameObject.AddComponent<UIButton>();
				made.gameObject.AddComponent<BoxCollider>();
			}
			Fill(made, depth + 1);
			return made;
		}
		return null;
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	public static Component Add(GameObject go, Type type)
	{
		return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
	}

	/// <summary>A scene object carrying a component of the given type.</summary>
	public static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.parent = parent;
		}
		return go.AddComponent<T>();
	}
}
