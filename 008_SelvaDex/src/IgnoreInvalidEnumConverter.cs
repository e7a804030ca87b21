/*
 * Lets Newtonsoft.Json read an enum, or a nullable enum, without failing on unknown input. A
 * string token is parsed as a member name ignoring case, and anything else falls back to a
 * default. WriteJson emits the member name.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using AppFrameWork;

namespace SelvaDex
{
    public class IgnoreInvalidEnumConverter<T> : JsonConverter where T : struct
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T) || (Nullable.GetUnderlyingType(objectType) == typeof(T));
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                string value = reader.Value.ToString();

                if (Enum.TryParse(value, true, out T result))
                {
                    return result;
                }
            }
            // This match is case-sensitive, and integer and null tokens land here too, yielding
            // "None" if defined, else value 0.
            if(!Enum.TryParse("None",out T result1))
            {
                result1 = default;
            }
            return result1;
        }
        /// <summary>
        /// Writes the enum under its declared name (the first of the names its value has).
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((value as Enum)?.DeclaredName());
        }
    }
}
