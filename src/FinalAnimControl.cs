/*
 * Plays end-of-game death effects. SetAllHeroDead and SetPlayerDead are coroutines, run with
 * StartCoroutine, that for each object in their array in turn spawn _map_kill_effect on it, wait
 * 0.3 s, then tint it orange-red. ShowMoJianFinal activates _mojian.
 */
using UnityEngine;
using System.Collections;

public class FinalAnimControl : MonoBehaviour {
    public GameObject[] _all_hero;
    public GameObject[] _player;
    public GameObject _map_kill_effect;
    public GameObject _mojian;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public IEnumerator SetAllHeroDead()
    {
        foreach(GameObject hero in _all_hero)
        {
            Utils.Instance.QuickInstantiate(_map_kill_effect, hero.transform);

            yield return new WaitForSeconds(0.3f);
            TweenColor.Begin(hero, 0.3f, new Color(1f, 0.2f, 0));
        }
    }

    public IEnumerator SetPlayerDead()
    {
        foreach (GameObject hero in _player)
        {
            Utils.Instance.QuickInstantiate(_map_kill_effect, hero.transform);

            yield return new WaitForSeconds(0.3f);
            TweenColor.Begin(hero, 0.3f, new Color(1f, 0.2f, 0));
        }
    }

    public void ShowMoJianFinal()
    {
        _mojian.SetActive(true);
    }

}
