// Stand-in for the game-server client's bundled MiniJSON: the same reader and writer as MiniJSON.Json.
namespace SelnoRelClient.MiniJSON
{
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
