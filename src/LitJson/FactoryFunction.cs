/*
 * The public generic counterpart of FactoryFunc, taking no arguments and returning a T.
 */
namespace LitJson
{
    public delegate T FactoryFunc<T>();
}
