/*
 * An internal delegate that takes no arguments and returns an untyped object.
 */
namespace LitJson
{
    internal delegate object FactoryFunc();
}
