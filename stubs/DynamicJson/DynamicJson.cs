// Stand-in for Codeplex.Data.DynamicJson (not served): a dynamic view of a JSON object or array,
// with the parsing and writing handed to Newtonsoft.Json.
using System.Collections;
using System.Dynamic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Codeplex.Data
{
    public class DynamicJson : DynamicObject, IEnumerable
    {
        private readonly JToken token;

        private DynamicJson(JToken token)
        {
            this.token = token;
        }

        public static dynamic Parse(string json)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(json));
            reader.DateParseHandling = DateParseHandling.None;
            return new DynamicJson(JToken.ReadFrom(reader));
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // In this stub, a key the object lacks gives null. Codeplex's DynamicJson instead
            // reports the member as missing, so the dynamic access throws.
            result = FromToken(((JObject)token)[binder.Name]);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            ((JObject)token)[binder.Name] = ToToken(value);
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = FromToken(token[indexes[0]]);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return token.Children().Select(FromToken).GetEnumerator();
        }

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }

        private static object FromToken(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null)
            {
                return null;
            }
            if (t is JContainer)
            {
                return new DynamicJson(t);
            }
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return t.Value<double>();
            }
            return ((JValue)t).Value;
        }

        private static JToken ToToken(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            if (value is DynamicJson d)
            {
                return d.token;
            }
            if (value is object[] a)
            {
                return new JArray(a.Select(ToToken));
            }
            if (value.GetType() == typeof(object))
            {
                return new JObject();
            }
            return new JValue(value);
        }
    }
}
