/*
 * A public typed delegate that converts a TJson input into a TValue.
 */
namespace LitJson
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
