/// <summary>
/// Plain bag of float stats plus an _ignoreDef flag; every field starts at zero or false except
/// _attack_rate, which starts at 100. GuardianSpiritState, also here, has only an empty
/// constructor.
/// </summary>
public class GuardianSpiritAttribute
{
    public float _attack;
    public float _attack_rate = 100;
    public float _attack_magic;
    public float _attack_double_percent;
    public float _attack_double_value;
    public float _attack_magic_double_percent;
    public float _attack_magic_double_value;
    public bool _ignoreDef;
    public float _mf;
    public float _gold;
    public float _exp;
    public float _chance;
    public float _sleep;
    public float _stun;
    public float _slow;
    public float _forbid_magic;
    public float _blindness;
    public float _poisoning;
    public float _noheal;
    public float _stone;

    public float _gs;
}

public class GuardianSpiritState
{
    public GuardianSpiritState()
    {

    }
}
