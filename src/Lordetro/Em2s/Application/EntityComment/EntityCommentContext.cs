/*
 * Defines the Entity Framework Core context for stored entity comments, plus a factory that builds
 * that context. Model setup sends each date column of the comment row through a value converter.
 * Start, end and modification times use the nullable converter, and the creation date uses the
 * non-nullable one.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.EntityComment
{
    internal class EntityCommentContext : DbContext
    {
        public EntityCommentContext(DbContextOptions<EntityCommentContext> options)
            : base(options)
        {
        }

        public DbSet<EntityCommentDb> EntityComments => Set<EntityCommentDb>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            _ = modelBuilder.Entity<EntityCommentDb>(entity =>
            {
                _ = entity.Property(e => e.StartTime)
                    .HasConversion(new DbContextNullableDateTimeValueConverter());

                _ = entity.Property(e => e.EndTime)
                    .HasConversion(new DbContextNullableDateTimeValueConverter());

                _ = entity.Property(e => e.CreatedDate)
                    .HasConversion(new DbContextDateTimeValueConverter());

                _ = entity.Property(e => e.ModifiedAt)
                    .HasConversion(new DbContextNullableDateTimeValueConverter());
            });
        }
    }

    [ExcludeFromCodeCoverage]
    internal class EntityCommentContextFactory : BasePostgresDbContextFactory<EntityCommentContext>
    {
        /// <summary>
        /// Passes the base factory a delegate that wraps the options it is given in a new
        /// EntityCommentContext.
        /// </summary>
        public EntityCommentContextFactory()
            : base(opt => new EntityCommentContext(opt))
        {
        }
    }
}
