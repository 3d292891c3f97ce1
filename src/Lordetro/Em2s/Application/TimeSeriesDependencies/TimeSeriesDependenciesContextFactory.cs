/*
 * Gives the generic Postgres context factory base a way to build a TimeSeriesDependenciesContext.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.TimeSeriesDependencies
{
    [ExcludeFromCodeCoverage]
    internal class TimeSeriesDependenciesContextFactory : BasePostgresDbContextFactory<TimeSeriesDependenciesContext>
    {
        /// <summary>
        /// The lambda only wraps the options it receives in a new context.
        /// </summary>
        public TimeSeriesDependenciesContextFactory()
            : base(opt => new TimeSeriesDependenciesContext(opt))
        {
        }
    }
}
