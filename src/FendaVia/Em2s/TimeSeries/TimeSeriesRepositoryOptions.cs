namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// The database a time-series repository works on.
/// </summary>
public class TimeSeriesRepositoryOptions
{
    public string ConnectionString { get; set; }
}
