/*
 * Loads a GameConfig from a JSON text asset under Resources and resolves members declared as
 * IGrantType to a concrete grant class through a custom converter. Any failure, including a
 * missing asset or malformed JSON, is logged and becomes a null return.
 */
using CoreKit.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BraroNia.Services.Core
{
    public class ConfigManager
    {
        public static GameConfig From(string src)
        {
            try
            {
                var content = Resources.Load<TextAsset>(src).text;
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                };
                settings.Converters.Add(new GrantTypeConverter());

                var res = JsonConvert.DeserializeObject<GameConfig>(content, settings);
                // Logs the source path, the raw text and the config serialized back to JSON, which
                // shows what the text actually bound to.
                Debug.Log(new { tag = "[game-config][dynamic-object]", src, content, config = JsonConvert.SerializeObject(res) });
                return res;
            }
            catch (System.Exception e)
            {
                Debug.LogError("game config parse failed");
                Debug.LogException(e);
            }

            return null;
        }

        public class GrantTypeConverter : JsonConverter
        {
            public override bool CanConvert(System.Type objectType)
            {
                return objectType == typeof(IGrantType);
            }

            public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject obj = JObject.Load(reader);

                // The comparison is exact and case-sensitive: only "Password" selects
                // PasswordAuthGrantType. Any other value, or a missing type field, yields
                // NativeAuthGrantType.
                object target = obj["type"]?.ToString() == "Password" ? obj.ToObject<PasswordAuthGrantType>() : obj.ToObject<NativeAuthGrantType>();

                serializer.Populate(obj.CreateReader(), target);
                return target;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // CanConvert matches only the interface type itself, so the concrete value is
                // written by the default contract without re-entering this converter.
                serializer.Serialize(writer, value);
            }
        }
    }
}
