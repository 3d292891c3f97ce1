namespace Lordetro.Em2s.Application.Authorization
{
    /// <summary>
    /// A user-defined profile row with its permission rows.
    /// </summary>
    internal class PersistedProfile
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public List<PersistedProfilePermission> Permissions { get; set; } = [];
    }
}
