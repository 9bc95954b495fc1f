// Stand-in for the SimpleJSON script library (JSON.Parse and JSONNode) as the scripts call it, reading
// with System.Text.Json. A missing key or index gives a node that equals null, reads as "" / 0 and can be
// indexed further; a JSON null equals null too. An object can also be indexed by position.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try {
                using (JsonDocument doc = JsonDocument.Parse(aJSON ?? "", new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) {
                    return JSONNode.From(doc.RootElement);
                }
            }
            catch (JsonException e) {
                // Malformed text is logged and gives the missing node, which equals null, so
                // callers see no exception; SimpleJSON's own parser throws an exception on the
                // parse errors it detects.
                UnityEngine.Debug.LogError("JSON Parse: " + e.Message);
                return JSONNode.Missing;
            }
        }
    }

    public class JSONNode
    {
        internal static readonly JSONNode Missing = new JSONNode(JsonValueKind.Undefined, "");

        readonly JsonValueKind kind;
        readonly string text;
        readonly List<KeyValuePair<string, JSONNode>> members;
        readonly List<JSONNode> items;

        JSONNode(JsonValueKind kind, string text) { this.kind = kind; this.text = text; }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind) {
                case JsonValueKind.Object: {
                    var members = new List<KeyValuePair<string, JSONNode>>();
                    foreach (JsonProperty p in e.EnumerateObject()) {
                        int at = members.FindIndex(m => m.Key == p.Name);
                        var kv = new KeyValuePair<string, JSONNode>(p.Name, From(p.Value));
                        if (at >= 0) members[at] = kv; else members.Add(kv);
                    }
                    return new JSONNode(JsonValueKind.Object, members, null);
                }
                case JsonValueKind.Array: {
                    var items = new List<JSONNode>();
                    foreach (JsonElement item in e.EnumerateArray()) items.Add(From(item));
                    return new JSONNode(JsonValueKind.Array, null, items);
                }
                case JsonValueKind.String: return new JSONNode(JsonValueKind.String, e.GetString());
                case JsonValueKind.Number: return new JSONNode(JsonValueKind.Number, e.GetRawText());
                case JsonValueKind.True: return new JSONNode(JsonValueKind.True, "true");
                case JsonValueKind.False: return new JSONNode(JsonValueKind.False, "false");
                default: return new JSONNode(JsonValueKind.Null, "");
            }
        }

        JSONNode(JsonValueKind kind, List<KeyValuePair<string, JSONNode>> members, List<JSONNode> items)
        {
            this.kind = kind; text = ""; this.members = members; this.items = items;
        }

        bool IsNull { get { return kind == JsonValueKind.Undefined || kind == JsonValueKind.Null; } }

        public JSONNode this[string aKey]
        {
            get {
                if (members != null) {
                    foreach (KeyValuePair<string, JSONNode> m in members) if (m.Key == aKey) return m.Value;
                }
                return Missing;
            }
        }

        public JSONNode this[int aIndex]
        {
            get {
                if (items != null && aIndex >= 0 && aIndex < items.Count) return items[aIndex];
                if (members != null && aIndex >= 0 && aIndex < members.Count) return members[aIndex].Value;
                return Missing;
            }
        }

        public int Count { get { return items?.Count ?? members?.Count ?? 0; } }

        public string Value { get { return text; } }

        public int AsInt
        {
            get {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, null) || a.IsNull) return b == null || (b is JSONNode n && n.IsNull);
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        // Equal to the same node, to null when missing or JSON null, and to a string equal to a string value.
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null || (obj is JSONNode n && n.IsNull)) return IsNull;
            // Only string nodes compare equal to a plain value here, so a number or boolean node
            // never equals 5 or true; in SimpleJSON, number and bool nodes do compare equal to
            // matching numeric and bool values.
            return obj is string s && kind == JsonValueKind.String && text == s;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            if (kind == JsonValueKind.Undefined) return "";
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        void Write(StringBuilder sb)
        {
            switch (kind) {
                case JsonValueKind.Object:
                    sb.Append('{');
                    for (int i = 0; i < members.Count; i++) {
                        if (i > 0) sb.Append(',');
                        sb.Append(JsonSerializer.Serialize(members[i].Key)).Append(':');
                        members[i].Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
                case JsonValueKind.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++) {
                        if (i > 0) sb.Append(',');
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case JsonValueKind.String: sb.Append(JsonSerializer.Serialize(text)); break;
                case JsonValueKind.Null: case JsonValueKind.Undefined: sb.Append("null"); break;
                default: sb.Append(text); break;
            }
        }
    }
}
