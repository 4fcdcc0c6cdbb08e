/*
 * Deck reference choices: Display at 0, Ghost at 1 and Any at 2.
 */
namespace Machikoro
{
    public enum RefDeckIndex
    {
        Display,
        Ghost,
        Any
    }
}
