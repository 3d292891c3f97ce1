namespace FendaVia.Em2s.TimeSeries.DataSamples;

/// <summary>
/// Converts data sample values of type <typeparamref name="TValue"/> to and from their stored form.
/// </summary>
public interface IDataSampleValueConverter<TValue>
{
}
