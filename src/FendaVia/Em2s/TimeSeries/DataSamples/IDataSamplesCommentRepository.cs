namespace FendaVia.Em2s.TimeSeries.DataSamples;

/// <summary>
/// Stores the comments on data samples.
/// </summary>
public interface IDataSamplesCommentRepository
{
}
