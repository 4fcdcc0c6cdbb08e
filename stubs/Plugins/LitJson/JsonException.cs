// Stand-in for the LitJson plug-in's JsonException.
using System;

namespace LitJson
{
    /// <summary>Thrown on JSON text that does not parse or a value that does not fit its target.</summary>
    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }
}
