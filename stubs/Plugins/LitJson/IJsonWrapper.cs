// Stand-in for the LitJson plug-in's IJsonWrapper (this fork: JsonType has Natural/Real).
namespace LitJson
{
    /// <summary>A JSON value the mapper can fill while reading.</summary>
    public interface IJsonWrapper
    {
        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsNatural { get; }
        bool IsObject { get; }
        bool IsReal { get; }
        bool IsString { get; }

        JsonType GetJsonType();
        void SetJsonType(JsonType type);
        void SetBoolean(bool val);
        void SetNatural(long val);
        void SetReal(double val);
        void SetString(string val);
        string ToJson();
        void ToJson(JsonWriter writer);
    }
}
