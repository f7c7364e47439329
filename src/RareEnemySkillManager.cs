using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the extra skills that rare and gold map enemies get, set in the inspector. A skill's index
/// in the list is what the dream save keeps.
/// </summary>
public class RareEnemySkillManager : MonoBehaviour
{
    public static RareEnemySkillManager Instance;

    public List<GameObject> _skills = new List<GameObject>();

    public RareEnemySkillManager()
    {
        Instance = this;
    }

    /// <summary>
    /// A new instance of a random skill, since the battle sets its level.
    /// </summary>
    public SkillBase GetOneSkill()
    {
        return GetSkillByIndex(Random.Range(0, _skills.Count));
    }

    /// <summary>
    /// Null for an index outside the list.
    /// </summary>
    public SkillBase GetSkillByIndex(int index)
    {
        if (index < 0 || index >= _skills.Count)
        {
            return null;
        }
        return Utils.Instance.QuickInstantiate(_skills[index], gameObject.transform).GetComponent<SkillBase>();
    }

    /// <summary>
    /// Finds the list entry the skill was made from by its name; -1 when none.
    /// </summary>
    public int GetIndex(SkillBase skill)
    {
        for (int i = 0; i < _skills.Count; ++i)
        {
            if (_skills[i].GetComponent<SkillBase>()._name == skill._name)
            {
                return i;
            }
        }
        return -1;
    }
}
