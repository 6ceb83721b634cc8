/*
 * Newtonsoft.Json converters. Two of them write long values as JSON strings. A third lets
 * dictionaries keyed by integers or enums round-trip through JSON objects, whose property names
 * are always strings. The dictionary converter reads into a string-keyed dictionary first and then
 * parses each key into the target key type; on write it turns each key back into its string form.
 * Two Preserve-marked string-keyed dictionary types are also declared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Scripting;

namespace BraroNia.Services.Core
{
    /// <summary>
    /// Write-only: CanRead is false, so Newtonsoft reads long values with its default handling and
    /// never calls ReadJson. On write, a long such as 42 becomes the JSON string "42".
    /// </summary>
    public class ValueToStringConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string toSerialize = value?.ToString();
            writer.WriteValue(toSerialize);
        }
    }

    /// <summary>
    /// Behaves the same as ValueToStringConverter: a long such as 9007199254740993 is written as
    /// the string "9007199254740993", and reading is left to the default handling.
    /// </summary>
    public class LongToStringConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string toSerialize = value?.ToString();
            writer.WriteValue(toSerialize);
        }
    }

    public class NumericDictionaryConverter : JsonConverter
    {
        // Reference https://stackoverflow.com/a/1749984
        internal static bool IsNumericType(Type type)
        {
            // Only the eight integral type codes count as numeric here, so char, decimal, float,
            // double and bool keys are rejected by CanConvert.
            var typeCode = Type.GetTypeCode(type);

            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null when the text does not parse or the type is not listed; callers treat null
        /// as failure.
        /// </summary>
        internal static object TryParseAll(Type typeToConvert, string valueToConvert)
        {
            // Out-of-range text fails rather than wrapping: "300" as a byte or "-1" as a uint
            // leaves result null. Type codes not listed also leave it null.
            object result = null;

            switch (Type.GetTypeCode(typeToConvert))
            {
                case TypeCode.Double:
                    if (double.TryParse(valueToConvert, out var doubleValue))
                    {
                        result = doubleValue;
                    }

                    break;
                case TypeCode.DateTime:
                    if (DateTime.TryParse(valueToConvert, out var dateTimeValue))
                    {
                        result = dateTimeValue;
                    }

                    break;
                case TypeCode.Byte:
                    if (byte.TryParse(valueToConvert, out var byteValue))
                    {
                        result = byteValue;
                    }

                    break;
                case TypeCode.SByte:
                    if (sbyte.TryParse(valueToConvert, out var sbyteValue))
                    {
                        result = sbyteValue;
                    }

                    break;
                case TypeCode.Int16:
                    if (short.TryParse(valueToConvert, out var shortValue))
                    {
                        result = shortValue;
                    }

                    break;
                case TypeCode.Int32:
                    if (int.TryParse(valueToConvert, out var intValue))
                    {
                        result = intValue;
                    }

                    break;
                case TypeCode.Int64:
                    if (long.TryParse(valueToConvert, out var longValue))
                    {
                        result = longValue;
                    }

                    break;
                case TypeCode.Boolean:
                    if (bool.TryParse(valueToConvert, out var boolValue))
                    {
                        result = boolValue;
                    }

                    break;
                case TypeCode.UInt16:
                    if (ushort.TryParse(valueToConvert, out var ushortValue))
                    {
                        result = ushortValue;
                    }

                    break;
                case TypeCode.UInt32:
                    if (uint.TryParse(valueToConvert, out var uintValue))
                    {
                        result = uintValue;
                    }

                    break;
                case TypeCode.UInt64:
                    if (ulong.TryParse(valueToConvert, out var ulongValue))
                    {
                        result = ulongValue;
                    }

                    break;
            }

            return result;
        }

        public override bool CanConvert(Type typeToConvert)
        {
            // Only Dictionary<,> or IDictionary<,> qualifies. Other dictionary types, such as
            // SortedDictionary, and string-keyed dictionaries are left to the default handling.
            if (!typeToConvert.IsGenericType)
            {
                return false;
            }

            if (typeToConvert.GetGenericTypeDefinition() != typeof(IDictionary<,>) &&
                typeToConvert.GetGenericTypeDefinition() != typeof(Dictionary<,>))
            {
                return false;
            }

            var keyType = typeToConvert.GetGenericArguments()[0];

            return keyType.IsEnum || IsNumericType(keyType);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            // A JSON null maps to a null dictionary before any generic arguments are read.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var keyType = objectType.GetGenericArguments()[0];
            var valueType = objectType.GetGenericArguments()[1];

            // First we deserialize everything into a stringly-typed dictionary
            // Each value is deserialized as usual...
            Type genericDictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
            var genericDictionary = (IDictionary)Activator.CreateInstance(genericDictionaryType);
            // Populate consumes the whole JSON object and deserializes each value to the target
            // value type. For {"1":"a","2":"b"} into Dictionary<int,string>, this first yields a
            // dictionary with the string keys "1" and "2".
            serializer.Populate(reader, genericDictionary);

            // ... and here we convert the stringly-typed dictionary
            // into one with the appropriate key type
            Type toReturnType = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            var toReturnDictionary = (IDictionary)Activator.CreateInstance(toReturnType);

            foreach (DictionaryEntry kv in genericDictionary)
            {
                var stringKey = (string)kv.Key;
                try
                {
                    // Any ArgumentException from this block is rethrown as a JsonException. This
                    // covers Enum.Parse rejecting an unknown name and Add meeting a duplicate key,
                    // such as "01" and "1" both parsing to 1. Enum.Parse also accepts numeric text
                    // like "2". The JsonException thrown for an unparsed number is not an
                    // ArgumentException, so it passes the catch unchanged.
                    if (keyType.IsEnum)
                    {
                        // We want to be case-insensitive about enums
                        toReturnDictionary.Add(Enum.Parse(keyType, stringKey, true), kv.Value);
                    }
                    else
                    {
                        // Continuing the example, "1" and "2" parse to the ints 1 and 2. A key
                        // such as "abc" gives null and aborts the whole read.
                        var parsedKey = TryParseAll(keyType, stringKey);
                        if (parsedKey == null)
                        {
                            throw new JsonException($"failed to parse json property {stringKey} into {keyType}");
                        }

                        toReturnDictionary.Add(parsedKey, kv.Value);
                    }
                }
                catch (ArgumentException ex)
                {
                    throw new JsonException("failed to parse json property " + stringKey, ex);
                }
            }

            // The result is always a concrete Dictionary<K,V>, which also satisfies a declared
            // IDictionary<K,V>.
            return toReturnDictionary;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Mirrors ReadJson in reverse: each key is turned into a string with ToString, so the
            // int key 5 is written as "5" and an enum key by its ToString form. The string-keyed
            // copy is then serialized normally.
            var valueType = value.GetType().GetGenericArguments()[1];

            var genericDictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
            var genericDictionary = (IDictionary)Activator.CreateInstance(genericDictionaryType);
            foreach (DictionaryEntry kv in (IDictionary)value)
            {
                genericDictionary.Add(kv.Key.ToString(), kv.Value);
            }

            serializer.Serialize(writer, genericDictionary);
        }

        /// <summary>
        /// Preserve keeps these closed dictionary types from being removed by Unity's code
        /// stripping.
        /// </summary>
        [Preserve]
        public class LongValueTypeDictionary : Dictionary<string, long>
        {
        }

        [Preserve]
        public class IntValueTypeDictionary : Dictionary<string, int>
        {
        }
    }
}
