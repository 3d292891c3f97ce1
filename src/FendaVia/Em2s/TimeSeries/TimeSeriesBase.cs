namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// Base of the time-series entities.
/// </summary>
public abstract class TimeSeriesBase : EntityBase
{
}

/// <summary>
/// A time series whose values are of type <typeparamref name="TValue"/>.
/// </summary>
public abstract class TimeSeriesBase<TValue> : TimeSeriesBase
{
}
