using System.Collections.Generic;

/// <summary>
/// The grave left on defeat: where it stands (map tile) and what it gives back when opened.
/// </summary>
public class Tombstone
{
	public int MapIndex;
	public float PosX;
	public float PosY;
	public float Gold;
	public float Exp;
	public List<Equipment> Equips;
}
