namespace Lordetro.Em2s.Application.Authorization
{
    /// <summary>
    /// One permission of a profile; the pair is the key.
    /// </summary>
    internal class PersistedProfilePermission
    {
        public string ProfileId { get; set; } = string.Empty;

        public string PermissionId { get; set; } = string.Empty;
    }
}
