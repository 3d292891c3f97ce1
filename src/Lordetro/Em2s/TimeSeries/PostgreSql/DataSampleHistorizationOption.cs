namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Whether each kind of data sample keeps its history; the table holds a single row.
/// </summary>
internal class DataSampleHistorizationOption
{
    public int Id { get; set; }

    public bool EnableForObservedScalarData { get; set; }

    public bool EnableForForecastScalarData { get; set; }

    public bool EnableForObservedBinaryData { get; set; }

    public bool EnableForForecastBinaryData { get; set; }
}
