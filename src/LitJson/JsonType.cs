/*
 * The kinds of JSON value, with numbers split into Natural and Real.
 */
namespace LitJson
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Natural,
        Real,
        Boolean
    }
}
