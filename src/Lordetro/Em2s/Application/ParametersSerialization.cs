using Newtonsoft.Json;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Message and audit parameters as one JSON array text.
/// </summary>
internal static class ParametersSerialization
{
    public static string Serialize(object[] parameters)
    {
        return JsonConvert.SerializeObject(parameters);
    }

    /// <summary>
    /// Blank or null JSON gives no parameters.
    /// </summary>
    public static object[] Deserialize(string json)
    {
        return string.IsNullOrWhiteSpace(json) ? [] : JsonConvert.DeserializeObject<object[]>(json) ?? [];
    }
}
