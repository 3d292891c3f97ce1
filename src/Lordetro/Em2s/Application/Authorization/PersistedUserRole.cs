namespace Lordetro.Em2s.Application.Authorization
{
    /// <summary>
    /// A role a user holds; the pair is the key.
    /// </summary>
    internal class PersistedUserRole
    {
        public string UserId { get; set; } = string.Empty;

        public string RoleId { get; set; } = string.Empty;
    }
}
