using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An enemy group standing on the map. The map loader and the dream set its kind, level and
/// difficulty; the battle reads the group to spawn from _enemy_objs and _enemy_positions.
/// </summary>
public class MapEnemyControl : MonoBehaviour {
	public enum MapEnemyType {
		Normal,
		Blue,
		Rare,
		Gold,
	}

	public MapEnemyType _type = MapEnemyType.Normal;
	public Vector2 _pos;
	// Where the group stood before this turn and the way it went, for the swap check of
	// MapControl.CheckBattle.
	public Vector2 _last_pos;
	public MoveDir _last_move_dir = MoveDir.NotMove;
	// Steps within which the group sees the player and walks toward them. 0 keeps it in place, as
	// bosses, dream groups and the guards of map buffs stand.
	public int _sight = 0;

	public bool _isBoss;
	public bool _is_hidden;
	public bool _hasKey;
	public bool _withoutPet;
	// Saved map-state id, given by the loader.
	public string _index = string.Empty;
	// -1 takes the level of the first hero.
	public int _ememyLevel = -1;
	public float _difficultyRatio = 1;
	public float _bossMf;
	// A boss with a main equipment (0 or more) takes the saved boss level.
	public int _mainEquipment = -1;
	// 0 drops no fixed equipment.
	public int _dropEquipmentId;
	public float _dropEquipmentPercent;
	public int _exp;
	public int _gold;

	public int _enemy_min = 1;
	public List<GameObject> _enemy_objs = new List<GameObject>();
	public List<int> _enemy_positions = new List<int>();
	public SkillBase _additionSkill;
	public Dictionary<string, HufuDebuffer> _hufuDeBuffer = new Dictionary<string, HufuDebuffer>();

	public MapEnemyControl() {
	}

	void Start() {
	}

	void Update() {
	}

	/// <summary>
	/// The group's move on each player step, before the battle check. A group that sees the player
	/// takes one step toward them, along the longer distance first; it does not step onto walls,
	/// ladders or other map objects, and stays when both ways are shut.
	/// </summary>
	public void GoTurn() {
		_last_pos = _pos;
		_last_move_dir = MoveDir.NotMove;
		if(_sight <= 0 || !gameObject.activeSelf) {
			return;
		}
		Vector2 diff = MapControl.Instance.GetPlayerPos() - _pos;
		if(Mathf.Abs(diff.x) + Mathf.Abs(diff.y) > _sight) {
			return;
		}
		MoveDir dir_x = diff.x > 0 ? MoveDir.Right : (diff.x < 0 ? MoveDir.Left : MoveDir.NotMove);
		MoveDir dir_y = diff.y > 0 ? MoveDir.Up : (diff.y < 0 ? MoveDir.Down : MoveDir.NotMove);
		if(Mathf.Abs(diff.x) >= Mathf.Abs(diff.y)) {
			if(!TryMove(dir_x)) {
				TryMove(dir_y);
			}
		}
		else {
			if(!TryMove(dir_y)) {
				TryMove(dir_x);
			}
		}
	}

	bool TryMove(MoveDir dir) {
		Vector2 target = _pos;
		if(dir == MoveDir.Left) {
			target.x -= 1;
		}
		else if(dir == MoveDir.Right) {
			target.x += 1;
		}
		else if(dir == MoveDir.Up) {
			target.y += 1;
		}
		else if(dir == MoveDir.Down) {
			target.y -= 1;
		}
		else {
			return false;
		}
		if(!CanGoTo(target)) {
			return false;
		}
		_pos = target;
		_last_move_dir = dir;
		iTween.MoveTo(gameObject, iTween.Hash("x", _pos.x * 100, "y", _pos.y * 100, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.linear));
		return true;
	}

	/// <summary>
	/// Only a normal tile of this map that no other map object stands on can be entered; a beaten
	/// group, only shrunk by MapControl.KillEnemyAsyc, stands there no more. The outer ring
	/// (row 0, column 0) is closed, as it is for the player.
	/// </summary>
	bool CanGoTo(Vector2 target) {
		if(target.x <= 0 || target.y <= 0) {
			return false;
		}
		bool has_floor = false;
		foreach(Transform child in transform.parent) {
			if(child == transform || !child.gameObject.activeSelf) {
				continue;
			}
			TileControl tile = child.GetComponent<TileControl>();
			if(tile != null) {
				if(tile._pos == target) {
					if(tile._type != TileType.Normal) {
						return false;
					}
					has_floor = true;
				}
				continue;
			}
			MapEnemyControl enemy = child.GetComponent<MapEnemyControl>();
			if(enemy != null && enemy._pos == target && enemy.transform.localScale.x > 0.001f) {
				return false;
			}
			MapChestControl chest = child.GetComponent<MapChestControl>();
			if(chest != null && chest._pos == target) {
				return false;
			}
			MapDreamChestControl dreamchest = child.GetComponent<MapDreamChestControl>();
			if(dreamchest != null && dreamchest._pos == target) {
				return false;
			}
			MapNPCControl npc = child.GetComponent<MapNPCControl>();
			if(npc != null && npc._pos == target) {
				return false;
			}
			MapDoorControl door = child.GetComponent<MapDoorControl>();
			if(door != null && door._pos == target) {
				return false;
			}
			MapBufferControl buffer = child.GetComponent<MapBufferControl>();
			if(buffer != null && buffer._pos == target) {
				return false;
			}
		}
		return has_floor;
	}
}
