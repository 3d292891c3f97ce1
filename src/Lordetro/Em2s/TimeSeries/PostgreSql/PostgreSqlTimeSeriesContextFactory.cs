using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Design-time only, so coverage tools skip it.
/// </summary>
[ExcludeFromCodeCoverage]
internal class PostgreSqlTimeSeriesContextFactory : BasePostgresDbContextFactory<PostgreSqlTimeSeriesContext>
{
    public PostgreSqlTimeSeriesContextFactory()
        : base(opt => new PostgreSqlTimeSeriesContext(opt))
    {
    }
}
