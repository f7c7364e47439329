using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the skill prefabs a dream boss draws from, set in the inspector. It hands out prefabs;
/// the caller instantiates them.
/// </summary>
public class BossRandomSkillManager : MonoBehaviour
{
    public static BossRandomSkillManager Instance;

    public List<GameObject> _activeSkills = new List<GameObject>();

    public List<GameObject> _passiveSkills = new List<GameObject>();

    public BossRandomSkillManager()
    {
        Instance = this;
    }

    /// <summary>
    /// Each call draws anew, so repeated calls may give the same skill.
    /// </summary>
    public GameObject GetOneActiveSkill()
    {
        return _activeSkills[Random.Range(0, _activeSkills.Count)];
    }

    /// <summary>
    /// Distinct passive skills, at most as many as the list holds.
    /// </summary>
    public List<GameObject> GetPassiveSkills(int count)
    {
        List<GameObject> left = new List<GameObject>(_passiveSkills);
        List<GameObject> skills = new List<GameObject>();
        while (skills.Count < count && left.Count > 0)
        {
            int index = Random.Range(0, left.Count);
            skills.Add(left[index]);
            left.RemoveAt(index);
        }
        return skills;
    }
}
