namespace Lordetro.Em2s.Application.Foundation.Authorization;

/// <summary>
/// A named set of permissions defined by users.
/// </summary>
public class UserDefinedProfile
{
    public string Id { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    public IReadOnlyCollection<string> Permissions { get; set; } = [];
}
