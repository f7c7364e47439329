/// <summary>
/// An ItemBase with a _count field and the icon name mocao.
/// </summary>
public class Mohun : ItemBase
{
    public int _count;
    public Mohun()
    {
        _iconName = "mocao";
    }
}
