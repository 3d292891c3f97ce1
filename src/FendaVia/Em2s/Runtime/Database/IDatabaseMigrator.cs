/*
 * Internal contract for running a database migration asynchronously, which can be cancelled
 * through a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FendaVia.Em2s.Runtime.Database
{
    internal interface IDatabaseMigrator
    {
        public Task MigrateAsync(CancellationToken cancellationToken);
    }
}
