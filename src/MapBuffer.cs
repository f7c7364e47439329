/// <summary>
/// A dream-floor curse. It is in force while MapBufferManager holds it and it is not locked; a
/// buffer guarded by a living enemy group stays locked until that group dies (DreamControl).
/// </summary>
public class MapBuffer {

	public MapBufferType _type;
	public string _name;
	public string _desc;
	public bool _lock;

	/// <summary>
	/// Saved as int in the dream save, so the order must not change.
	/// </summary>
	public enum MapBufferType
	{
		Half_attack,
		Half_magick_attack,
		Double_mana_cost,
		Invalid_block,
		Invalid_de_act,
		Invalid_ep_increase,
		Invalid_equip_debuffer,
		Invalid_escape,
		Invalid_steal,
		Slow_one,
		Stun_one,
		Forbid_magic_one,
	}
}
