/*
 * Fills one skill row from a SkillBase. It loads the icon from Resources/Skills and shows the name
 * followed by a localized cast-type tag in parentheses. When those labels are assigned, it also
 * shows a description formatted with the current value and effect value, and a level that adds
 * _tempLevel to _currentLevel.
 */
using UnityEngine;

public class GuardSkillControl : MonoBehaviour {
    public UITexture _icon;
    public UILabel _name;
    public UILabel _desc;
    public UILabel _lv;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Setup(SkillBase skill)
    {
        _icon.mainTexture = Resources.Load<Texture2D>("Skills/" + skill.GetIconName());
        string skillType = string.Empty;
        // A cast type not listed here leaves the tag empty, so the name ends in two spaces and
        // "()".
        switch (skill._castType)
        {
            case SkillBase.SkillCastType.Passive:
                skillType = Localization.Get("attr_passive_skill");
                break;
            case SkillBase.SkillCastType.Active:
                skillType = Localization.Get("guard_skill_type_active");
                break;
            case SkillBase.SkillCastType.Start:
                skillType = Localization.Get("guard_skill_type_start");
                break;
            case SkillBase.SkillCastType.UnderAttack:
                skillType = Localization.Get("guard_skill_type_under");
                break;
        }

        _name.text = skill.GetName() + "  (" + skillType + ")";

        if(_desc != null)
        _desc.text = string.Format(Localization.Get(skill._desc), skill.GetCurrentValue(), skill.GetCurrentEffectValue());

        if(_lv != null)
        _lv.text = Localization.Get("ui_level_high") + (skill._currentLevel + skill._tempLevel);
    }
}
