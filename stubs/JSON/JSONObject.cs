// Stand-in for JSONObject: a parsed JSON value with HasField, a field indexer, str for strings and ToString as JSON text.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;
    public string str;

    public JSONObject(string str) : this(JSON.Parse(str)) { }
    JSONObject(JToken token)
    {
        this.token = token;
        if (token != null && token.Type == JTokenType.String) str = (string)token;
    }

    public bool HasField(string name) { return token is JObject o && o.ContainsKey(name); }

    public JSONObject this[string index]
    {
        get { JToken v; return token is JObject o && o.TryGetValue(index, out v) ? new JSONObject(v) : null; }
    }

    public override string ToString() { return token == null ? "null" : token.ToString(Formatting.None); }
}
