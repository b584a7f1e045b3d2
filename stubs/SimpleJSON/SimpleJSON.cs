// Replacement for SimpleJSON: JSON nodes read by key and index, built on System.Text.Json (called members only).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal JsonNode node;
        readonly bool missing;

        internal JSONNode(JsonNode node, bool missing = false)
        {
            this.node = node;
            this.missing = missing;
        }

        /// <summary>Parses JSON text; malformed text throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }

        public virtual JSONNode this[int aIndex]
        {
            get
            {
                JsonArray array = node as JsonArray;
                return array != null && aIndex >= 0 && aIndex < array.Count ? new JSONNode(array[aIndex]) : new JSONNode(null, true);
            }
            set
            {
                JsonArray array = node as JsonArray;
                // Stores a deep copy, so later changes to the passed node do not reach this array,
                // unlike SimpleJSON, which stores the node itself.
                JsonNode item = value == null ? null : value.node?.DeepClone();
                // A node that is not an array makes this throw; SimpleJSON does not throw here.
                if (aIndex < 0 || aIndex >= array.Count) array.Add(item);
                else array[aIndex] = item;
            }
        }

        public virtual JSONNode this[string aKey]
        {
            get
            {
                JsonObject obj = node as JsonObject;
                JsonNode child;
                return obj != null && obj.TryGetPropertyValue(aKey, out child) ? new JSONNode(child) : new JSONNode(null, true);
            }
            // Throws on a node that is not an object; SimpleJSON does not.
            set
            {
                ((JsonObject)node)[aKey] = value == null ? null : value.node?.DeepClone();
            }
        }

        public virtual int Count
        {
            get
            {
                if (node is JsonArray array) return array.Count;
                if (node is JsonObject obj) return obj.Count;
                return 0;
            }
        }

        public static implicit operator string(JSONNode d)
        {
            if (d == null || d.node == null) return null;
            if (d.node is JsonValue value && value.GetValueKind() == JsonValueKind.String) return value.GetValue<string>();
            return d.node.ToJsonString();
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONNode(JsonValue.Create(s));
        }

        /// <summary>A missing key or a JSON null equals null.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.missing || a.node == null;
            if (b == null) return aNull;
            if (b is JSONNode other) return ReferenceEquals(a, other) || (!aNull && JsonNode.DeepEquals(a.node, other.node));
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return node == null ? 0 : node.ToJsonString().GetHashCode();
        }

        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString();
        }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JsonArray()) { }
    }
}
