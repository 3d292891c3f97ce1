using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Settings;

/// <summary>
/// A user's settings, stored whole as JSON; every setting travels through the extension data.
/// </summary>
public class UserSettings
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Settings { get; set; } = [];
}
