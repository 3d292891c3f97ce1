/*
 * Relational databases selectable by the DatabaseType setting; an unset setting reads as
 * SqlServer.
 */
namespace FendaVia.Em2s.Runtime.Configuration;

public enum DatabaseType
{
    SqlServer,
    PostgreSql
}
