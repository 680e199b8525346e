using cyreno.Unity.Infrastructure.Serialization.Json;

namespace cyreno.Unity.Infrastructure.Serialization
{
    public static class JsonSerializer
    {
        /// <summary>
        /// Parses JSON text into a tree. Malformed text throws FormatException; empty text gives null.
        /// </summary>
        public static JsonData CreateDataObj(string json)
        {
            return JsonData.Parse(json);
        }
    }
}
