namespace FendaVia.Em2s.TimeSeries.DataSamples;

/// <summary>
/// Reads stored data sample values as <typeparamref name="TValue"/>.
/// </summary>
public interface IValueReader<TValue>
{
}
