using UnityEngine;

/// <summary>
/// A person on the map. A bump runs its event and the MapControl method named in _invoke_func
/// (OpenShop, HireDaoZei, ...); _block decides whether it also stops the step. It is shown only
/// while the game progress lies within its range and, for a hero who joins here, until that hero
/// is in the team.
/// </summary>
public class MapNPCControl : MonoBehaviour {
	public Vector2 _pos;
	public string _invoke_func = string.Empty;
	public bool _block = true;
	// Game progress range (as int) in which the person is on the map.
	public int _min_progress = 0;
	public int _max_progress = 100;
	// A hero who joins here (hired or by the talk); the person leaves once that hero is in the team.
	public int _hero_index = -1;

	public MapNPCControl() {
	}

	void Start() {
		RefreshState();
	}

	void Update() {
	}

	public void RefreshState() {
		int progress = (int)DataControl.Instance._game_progress;
		gameObject.SetActive(progress >= _min_progress && progress <= _max_progress
			&& (_hero_index < 0 || !DataControl.Instance._heros[_hero_index]._state._unlocked));
	}
}
