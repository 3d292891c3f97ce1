/*
 * Provides an EF Core context for analytic view rows. The table name, schema and key come from the
 * attributes on DbAnalyticView. This context only maps Owner and the raw JSON as non-Unicode
 * columns and converts both timestamps through DbContextDateTimeValueConverter.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using FendaVia.Em2s;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Workspace;

public class AnalyticViewContext : DbContext
{
    public AnalyticViewContext(DbContextOptions<AnalyticViewContext> options)
        : base(options)
    {
    }

    public AnalyticViewContext()
    {
    }

    public virtual DbSet<DbAnalyticView> AnalyticViews { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<DbAnalyticView>(entity =>
        {
            // IsUnicode(false) asks the provider for a non-Unicode text column.
            entity.Property(e => e.Owner).IsUnicode(false);

            entity.Property(e => e.RawAnalyticView).IsUnicode(false);

            // CreatedOn and ModifiedOn go through the same converter when they are written and
            // read.
            entity.Property(e => e.CreatedOn)
                .HasConversion<DbContextDateTimeValueConverter>();

            entity.Property(e => e.ModifiedOn)
                .HasConversion<DbContextDateTimeValueConverter>();
        });
    }
}
