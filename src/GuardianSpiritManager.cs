/*
 * Scene singleton that owns the player's guard list, hands out save indices and turns skill
 * prefabs into per-guard SkillBase instances. Load and AddGuard grow _guards and RemoveGuard
 * shrinks it, and each of them keeps _guard_btn visible only while at least one guard exists.
 * Skill prefabs in _activeSkills and _passiveSkills are either matched by SkillBase._name or drawn
 * at random with type filtering for new guards. Copies of the chosen prefabs are instantiated
 * under this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuardianSpiritManager : MonoBehaviour
{
    public static GuardianSpiritManager Instance;

    /// <summary>
    /// Highest save index seen so far. AddGuard hands out the next one, so every saved guard must
    /// be loaded before any add, or a key can be reused.
    /// </summary>
    private int _maxIndex;

    public List<GameObject> _activeSkills = new List<GameObject>();

    public List<GameObject> _passiveSkills = new List<GameObject>();

    public List<GuardianSpirit> _guards = new List<GuardianSpirit>();

    public GameObject _guard_btn;

    public GuardianSpiritManager()
    {
        // Instance is set in the constructor, so the last manager constructed wins. GuardianSpirit
        // and its templates reach the skill lists through it.
        Instance = this;
    }

    public void Load(JSONObject guardJson)
    {
        GuardianSpirit guard = GuardianSpirit.Load(guardJson);
        if (guard != null)
        {
            _maxIndex = Mathf.Max(_maxIndex, guard._index);
            _guards.Add(guard);
        }
        _guard_btn.SetActive(_guards.Count > 0);
    }

    public void RemoveGuard(GuardianSpirit guard)
    {
        if (guard == null)
        {
            return;
        }
        
        if (_guards.Contains(guard))
        {
            // The removal is persisted by passing null as the data for the guard's index key. The
            // tip uses the guard's localized _descname.
            DataControl.Instance.SaveGuard(null, guard._index.ToString());
            _guards.Remove(guard);

            Utils.Instance.ShowTip(Localization.Get("guard_free_before") + guard._descname + " " + Localization.Get("tip_release_pet"), 0f);
        }
        _guard_btn.SetActive(_guards.Count > 0);
    }

    public void AddGuard(GuardianSpirit guard)
    {
        if (guard == null)
        {
            return;
        }

        // Pre-increment: with loaded indices 0..4, the new guard gets 5.
        int index = ++_maxIndex;
        guard._index = index;
        JSONObject json = GuardianSpirit.Save(guard);
        if (json != null)
        {
            DataControl.Instance.SaveGuard(json, index.ToString());
            _guards.Add(guard);
        }
        _guard_btn.SetActive(_guards.Count > 0);
    }

    bool IsOnlyForPhyGuard(GameObject skillObj)
    {
        // These physical-only passive types are never rolled for Magic or Other guards.
        SkillBase skill = skillObj.GetComponent<SkillBase>();

        switch (skill._type)
        {
            case SkillBase.SkillType.Guard_Add_attack:
            case SkillBase.SkillType.Guard_Add_attack_percent:
            case SkillBase.SkillType.Guard_Add_double_attack:
            case SkillBase.SkillType.Guard_Add_double_attack_value:
                return true;
            default:
                return false;
        }
    }

    bool IsOnlyForMagicGuard(GameObject skillObj)
    {
        SkillBase skill = skillObj.GetComponent<SkillBase>();

        switch (skill._type)
        {
            case SkillBase.SkillType.Guard_Add_attack_magic:
            case SkillBase.SkillType.Guard_Add_attack_percent_magic:
            case SkillBase.SkillType.Guard_Add_double_attack_magic:
            case SkillBase.SkillType.Guard_Add_double_attack_value_magic:
                return true;
            default:
                return false;
        }
    }

    public List<SkillBase> GetPassiveSkills(GuardianSpiritTemplate guardTemplate)
    {
        List<GameObject> go = new List<GameObject>();

        // Rejection sampling: keeps drawing until the prefab suits the template type and has not
        // already been chosen. Phy rejects magic-only skills, Magic rejects physical-only ones,
        // and Other rejects both. The loop finishes only if at least three acceptable distinct
        // prefabs exist.
        for (int i = 0; i < 3; ++i)
        {
            GameObject value = null;
            do
            {
                value = _passiveSkills[Random.Range(0, _passiveSkills.Count)];

                if (guardTemplate.GetGuardType() == GuardianSpiritTemplate.TType.Phy && IsOnlyForMagicGuard(value))
                {

                }
                else if (guardTemplate.GetGuardType() == GuardianSpiritTemplate.TType.Magic && IsOnlyForPhyGuard(value))
                {

                }
                else if (guardTemplate.GetGuardType() == GuardianSpiritTemplate.TType.Other && (IsOnlyForMagicGuard(value) || IsOnlyForPhyGuard(value)))
                {

                }
                else if (go.Contains(value))
                {

                }
                else
                {
                    break;
                }
            }
            while (true);

            go.Add(value);
        }
        List<SkillBase> skill = new List<SkillBase>();
        foreach (GameObject go1 in go)
        {
            // Each pick is instantiated, so every guard holds its own SkillBase whose
            // _currentLevel SetLevel can change without affecting other guards.
            skill.Add(Utils.Instance.QuickInstantiate(go1, gameObject.transform).GetComponent<SkillBase>());
        }
        return skill;
    }

    public SkillBase GetActiveSkillByName(string name)
    {
        for (int i = 0; i < _activeSkills.Count; ++i)
        {
            // Linear search by _name in which the first match wins. Null means no prefab carries
            // that name.
            if (_activeSkills[i].GetComponent<SkillBase>()._name == name)
            {
                return Utils.Instance.QuickInstantiate(_activeSkills[i], gameObject.transform).GetComponent<SkillBase>();
            }
        }
        return null;
    }

    public SkillBase GetPassiveSkillByName(string name)
    {
        for (int i = 0; i < _passiveSkills.Count; ++i)
        {
            if (_passiveSkills[i].GetComponent<SkillBase>()._name == name)
            {
                return Utils.Instance.QuickInstantiate(_passiveSkills[i], gameObject.transform).GetComponent<SkillBase>();
            }
        }
        return null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}


    public bool HasGuard()
    {
        return _guards.Count > 0;
    }
}
