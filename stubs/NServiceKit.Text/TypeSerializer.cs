// Stand-in for NServiceKit.Text's TypeSerializer: (de)serialization done by Newtonsoft.Json (JSON, not JSV), so what one side writes the other reads.
using Newtonsoft.Json;

namespace NServiceKit.Text
{
    public static class TypeSerializer
    {
        public static string SerializeToString<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>Null or empty text gives default(T).</summary>
        public static T DeserializeFromString<T>(string value)
        {
            return string.IsNullOrEmpty(value) ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }
    }
}
