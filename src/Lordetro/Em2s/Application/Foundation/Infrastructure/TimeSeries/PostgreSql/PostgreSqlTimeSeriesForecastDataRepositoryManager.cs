/*
 * Hands out the forecast data repository for a time series by resolving
 * ITimeSeriesForecastDataRepository<TValue> from the service provider. The timeSeries argument is
 * never read and only its value type matters, so a double series gets the double registration and
 * any other type falls to the open generic binary one.
 */
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.ForecastData;
using System.Diagnostics.CodeAnalysis;
using Lordetro.Em2s.TimeSeries.PostgreSql;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Forecast;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Forecast;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.PostgreSql
{
    [ExcludeFromCodeCoverage]
    internal class PostgreSqlTimeSeriesForecastDataRepositoryManager : ITimeSeriesForecastDataRepositoryManager
    {
        private readonly IServiceProvider serviceProvider;

        public PostgreSqlTimeSeriesForecastDataRepositoryManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public ITimeSeriesForecastDataRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries)
        {
            // GetRequiredService throws InvalidOperationException when no forecast repository is
            // registered for TValue.
            return serviceProvider.GetRequiredService<ITimeSeriesForecastDataRepository<TValue>>();
        }
    }
}
