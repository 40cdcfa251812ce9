// Stand-in for the EasyJSON plug-in: Serializer.Serialize hands on to Newtonsoft.Json (public fields and properties).
using Newtonsoft.Json;

namespace EasyJSON
{
    public static class Serializer
    {
        public static string Serialize(object obj, bool pretty) =>
            JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None);
    }
}
