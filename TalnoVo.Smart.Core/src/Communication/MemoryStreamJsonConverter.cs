/*
 * Lets Json.NET write a MemoryStream, or any subtype, as a byte array and read it back. CanConvert
 * picks the types, WriteJson flattens the stream with ToByteArray, and ReadJson wraps the
 * deserialized bytes in a new MemoryStream.
 */
using System.IO;
using System.Reflection;
using TalnoVo.Controls.Utils;
using Newtonsoft.Json;

namespace TalnoVo.Smart.Core.Communication
{
	public class MemoryStreamJsonConverter : JsonConverter 
	{
		public override bool CanConvert(System.Type objectType)
		{
			return typeof(MemoryStream).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
            byte[] value = serializer.Deserialize<byte[]>(reader);
            // A JSON null gives an empty stream, not a null reference.
            if (value == null)
            {
                return new MemoryStream();
            }
            return new MemoryStream(value);
        }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
		    byte[] bytes = ((Stream) value).ToByteArray();
            serializer.Serialize(writer, bytes);
		}
	}
}
