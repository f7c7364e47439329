using UnityEngine;

/// <summary>
/// One line of battle text over a fighter; CharBase shows them one at a time, oldest first, and
/// DamageShowControl picks colour, size and rise from the type.
/// </summary>
public class BattleStatusMessage
{
	public enum StatusType
	{
		Damage,
		Heal,
		Add_mana,
		Add_act,
		Sub_act,
		Damage_Double,
		Heal_Double,
		Add_mana_Double,
		Buffer,
		Debuffer,
		Abs_damage,
	}

	public StatusType _statusType;
	public string _message;
}
