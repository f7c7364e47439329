/// <summary>
/// Kind of a map tile. Blocks and water stop the player; the ladders and the transport exit lead
/// to another floor.
/// </summary>
public enum TileType {
	Normal,
	Block,
	Water,
	LadderUp,
	LadderDown,
	TransportOut,
}
