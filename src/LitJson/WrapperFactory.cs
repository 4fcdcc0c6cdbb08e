/*
 * A public delegate that takes no arguments and returns an IJsonWrapper.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
