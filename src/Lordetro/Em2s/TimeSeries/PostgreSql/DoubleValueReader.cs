using FendaVia.Em2s.TimeSeries.DataSamples;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Reads double data sample values.
/// </summary>
internal class DoubleValueReader : IValueReader<double>
{
}
