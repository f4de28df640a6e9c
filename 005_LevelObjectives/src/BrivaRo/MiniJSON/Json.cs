namespace BrivaRo.MiniJSON
{
    /// <summary>
    /// JSON text to and from plain objects: objects become Dictionary&lt;string, object&gt;, arrays
    /// List&lt;object&gt;, integers long, other numbers double; null for text that is not JSON.
    /// The studio's copy reads and writes as the MiniJSON library does.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
