namespace Lordetro.Em2s.Application.Authorization
{
    /// <summary>
    /// A profile a user holds on a hierarchy node; the three values are the key.
    /// </summary>
    internal class PersistedUserProfile
    {
        public string UserId { get; set; } = string.Empty;

        public Guid EntityId { get; set; }

        public string ProfileId { get; set; } = string.Empty;
    }
}
