/*
 * Flags saying when to skip a member; Serializing | Deserializing is 3, meaning both.
 */
using System;
namespace LitJson
{
    [Flags]
    public enum JsonIgnoreWhen
    {
        Never = 0,
        Serializing = 1,
        Deserializing = 2
    }
}
