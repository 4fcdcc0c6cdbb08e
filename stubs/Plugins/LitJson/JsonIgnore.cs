// Stand-in for the LitJson plug-in's JsonIgnore attribute.
using System;

namespace LitJson
{
    /// <summary>A field or property marked so is neither written nor read by JsonMapper (by default).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnore : Attribute
    {
        public JsonIgnoreWhen Usage { get; private set; }

        public JsonIgnore() : this(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing) { }

        public JsonIgnore(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }
    }
}
