/*
 * Creates DbAuditLogContext instances through the shared Postgres context factory base class.
 */
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Audit
{
    [ExcludeFromCodeCoverage]
    internal class DbAuditLogContextFactory : FendaVia.Em2s.BasePostgresDbContextFactory<DbAuditLogContext>
    {
        /// <summary>
        /// The base class receives a delegate that wraps the options it supplies in a new context.
        /// </summary>
        public DbAuditLogContextFactory() : base(opt => new DbAuditLogContext(opt))
        {
        }
    }
}
