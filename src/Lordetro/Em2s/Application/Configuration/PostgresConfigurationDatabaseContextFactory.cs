/*
 * Builds the Postgres configuration context by giving the base factory a lambda that wraps
 * whatever options it receives.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Configuration;

[ExcludeFromCodeCoverage]
internal class PostgresConfigurationDatabaseContextFactory : BasePostgresDbContextFactory<PostgresConfigurationDatabaseContext>
{
    public PostgresConfigurationDatabaseContextFactory()
       : base(opt => new PostgresConfigurationDatabaseContext(opt))
    {
    }
}
