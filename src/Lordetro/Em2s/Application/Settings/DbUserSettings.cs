/*
 * Entity row that stores one user's settings as a JSON string, keyed by user id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Settings;

internal class DbUserSettings
{
    [Key]
    public string UserId { get; set; } = null!;
    public string? JsonSettings { get; set; }
}
