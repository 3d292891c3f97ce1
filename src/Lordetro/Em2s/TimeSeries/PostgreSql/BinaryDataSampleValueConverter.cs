using FendaVia.Em2s.TimeSeries.DataSamples;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Converts data sample values to and from the binaries PostgreSQL stores.
/// </summary>
internal class BinaryDataSampleValueConverter<TValue> : IDataSampleValueConverter<TValue>
{
}
