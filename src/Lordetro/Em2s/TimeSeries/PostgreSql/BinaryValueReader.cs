using FendaVia.Em2s.TimeSeries.DataSamples;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Reads data sample values stored as binaries.
/// </summary>
internal class BinaryValueReader<TValue> : IValueReader<TValue>
{
}
