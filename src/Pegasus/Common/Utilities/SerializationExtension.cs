using System.Text;
using NServiceKit.Text;

namespace Pegasus.Common.Utilities
{
    /// <summary>
    /// Reads what the engines store: UTF-8 text in the TypeSerializer format.
    /// </summary>
    public static class SerializationExtension
    {
        public static T DeserializeFromBytes<T>(byte[] value)
        {
            return DeserializeFromString<T>(Encoding.UTF8.GetString(value));
        }

        public static T DeserializeFromString<T>(this string value)
        {
            return TypeSerializer.DeserializeFromString<T>(value);
        }
    }
}
