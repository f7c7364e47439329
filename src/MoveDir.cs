/// <summary>
/// Direction of one step on the map grid. NotMove is a turn spent waiting.
/// </summary>
public enum MoveDir {
	NotMove,
	Up,
	Down,
	Left,
	Right,
}
