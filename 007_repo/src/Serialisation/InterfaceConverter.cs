using System;
using Newtonsoft.Json;

namespace com.fennozo.DrasaZo.Serialisation
{
    /// <summary>
    /// Reads an interface-typed JSON value into an instance of the concrete class <typeparamref name="T"/>.
    /// </summary>
    public class InterfaceConverter<T> : JsonConverter where T : new()
    {
        /// <summary>
        /// Writing falls back to the serializer's normal output for the runtime type.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// True for T itself and for every interface or base type that T can be assigned to.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsAssignableFrom(typeof(T));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null stays null instead of becoming an empty T.
                return null;
            }

            // Populate instead of Deserialize: T inherits this converter through the interface
            T value = new T();
            serializer.Populate(reader, value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Never reached while CanWrite is false.
            throw new NotSupportedException();
        }
    }
}
