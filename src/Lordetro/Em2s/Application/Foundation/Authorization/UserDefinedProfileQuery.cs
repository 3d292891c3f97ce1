namespace Lordetro.Em2s.Application.Foundation.Authorization;

/// <summary>
/// No ids means all profiles.
/// </summary>
public class UserDefinedProfileQuery
{
    public IReadOnlyCollection<string> Ids { get; set; } = [];
}
