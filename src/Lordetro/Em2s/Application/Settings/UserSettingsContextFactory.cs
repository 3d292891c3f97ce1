/*
 * Hands the Postgres base factory a delegate that builds a UserSettingsContext from whatever
 * options that base supplies.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore;

using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Settings;

[ExcludeFromCodeCoverage]
internal class UserSettingsContextFactory : BasePostgresDbContextFactory<UserSettingsContext>
{
    public UserSettingsContextFactory() : base((opt) => { return new UserSettingsContext(opt); })
    {
    }
}
