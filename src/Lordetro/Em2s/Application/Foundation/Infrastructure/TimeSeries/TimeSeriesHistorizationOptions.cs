/*
 * Holds the constant key string for time series sample historization settings.
 */
namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries
{
    public static class TimeSeriesHistorizationOptions
    {
        public const string Key = "TimeSeriesDataSampleHistorization";
    }
}
