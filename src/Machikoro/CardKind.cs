/*
 * Card colors plus Landmark; Blue is 0 and so the default.
 */
namespace Machikoro
{
    public enum CardKind
    {
        Blue,
        Green,
        Red,
        Purple,
        Landmark
    }
}
