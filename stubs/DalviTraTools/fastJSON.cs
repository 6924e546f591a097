// Stand-in for fastJSON, which is not served here: DeepCopy, handed on to Newtonsoft.Json.
namespace fastJSON
{
    using Newtonsoft.Json;

    public static class JSON
    {
        public static T DeepCopy<T>(T obj)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }
    }
}
