// Stand-in for Unity IAP's MiniJson: decodes JSON with Newtonsoft.Json into plain dictionaries, lists and values.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only decodes; Unity IAP's MiniJson also has JsonEncode.
    /// </summary>
    public static class MiniJson
    {
        /// <summary>
        /// Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null;
        /// null for null or invalid input.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try
            {
                // Dates stay strings and trailing content is refused, as JToken.Parse would.
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    var token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment) return null;
                    }
                    return Plain(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties()) dictionary[property.Name] = Plain(property.Value);
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in token) list.Add(Plain(item));
                    return list;
                case JTokenType.Integer:
                    return ((JValue)token).Value is long l ? l : (object)(double)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.String:
                    return (string)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
