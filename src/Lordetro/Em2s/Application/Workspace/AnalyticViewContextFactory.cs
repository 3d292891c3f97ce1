/*
 * Supplies AnalyticViewContext instances through BasePostgresDbContextFactory, passing a delegate
 * that wraps the built options in a new context.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Workspace
{
    [ExcludeFromCodeCoverage]
    internal class AnalyticViewContextFactory : BasePostgresDbContextFactory<AnalyticViewContext>
    {
        public AnalyticViewContextFactory() : base((DbContextOptions<AnalyticViewContext> opt) => new AnalyticViewContext(opt))
        {
        }
    }
}
