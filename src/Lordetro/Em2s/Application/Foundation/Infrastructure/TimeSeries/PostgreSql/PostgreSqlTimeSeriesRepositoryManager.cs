/*
 * Resolves the observed-data repository for a time series from the service provider by value type
 * alone, without reading the timeSeries argument. GetRequiredService throws when no
 * ITimeSeriesRepository<TValue> is registered.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.TimeSeries;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.PostgreSql
{
    [ExcludeFromCodeCoverage]
    internal class PostgreSqlTimeSeriesRepositoryManager : ITimeSeriesRepositoryManager
    {
        private readonly IServiceProvider serviceProvider;

        public PostgreSqlTimeSeriesRepositoryManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public ITimeSeriesRepository<TValue> GetRepository<TValue>(TimeSeriesBase<TValue> timeSeries)
        {
            return serviceProvider.GetRequiredService<ITimeSeriesRepository<TValue>>();
        }
    }
}
