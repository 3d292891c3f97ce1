/*
 * Defines an Entity Framework Core migration for the time series dependencies context. It creates
 * a table in the em2s schema where each row links a source time series id to a target time series
 * id over a range of version ids. Up creates the schema, the table, its key and two lookup
 * indexes, and Down reverses it by dropping the table. BuildTargetModel describes the model as it
 * stands after this step, and later migrations are compared against that description.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lordetro.Em2s.Application.TimeSeriesDependencies;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.TimeSeriesDependencies
{
    /// <summary>
    /// EF Core orders migrations by the id string in the Migration attribute. Once this migration
    /// is applied, that id is recorded in the history table.
    /// </summary>
    [DbContext(typeof(TimeSeriesDependenciesContext))]
    [Migration("20240625152029_Add time series dependencies")]
    [ExcludeFromCodeCoverage]
    public class Addtimeseriesdependencies : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // EnsureSchema creates em2s only if it is absent. It runs first so that CreateTable
            // does not fail on a fresh database.
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // start_version_id is required, while end_version_id may be null, so a row can carry a
            // range with no end version.
            migrationBuilder.CreateTable(
                name: "TimeSeriesDependencies",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    source_time_series_id = table.Column<Guid>(type: "uuid", nullable: false),
                    target_time_series_id = table.Column<Guid>(type: "uuid", nullable: false),
                    start_version_id = table.Column<int>(type: "integer", nullable: false),
                    end_version_id = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_time_series_dependencies", x => x.id);
                });

            // Source and target each get their own index, so dependencies can be looked up in
            // either direction. Neither index is unique, so the same pair may appear in several
            // rows.
            migrationBuilder.CreateIndex(
                name: "ix_time_series_dependencies_source_time_series_id",
                schema: "em2s",
                table: "TimeSeriesDependencies",
                column: "source_time_series_id");

            migrationBuilder.CreateIndex(
                name: "ix_time_series_dependencies_target_time_series_id",
                schema: "em2s",
                table: "TimeSeriesDependencies",
                column: "target_time_series_id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its indexes and key. The em2s schema is left in
            // place.
            migrationBuilder.DropTable(
                name: "TimeSeriesDependencies",
                schema: "em2s");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // 63 is PostgreSQL's identifier length limit. Longer names would be cut short.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.4")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // This sets the Npgsql default for generated integer keys. The key here is a Guid.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            modelBuilder.Entity("Lordetro.Em2s.Application.TimeSeriesDependencies.TimeSeriesDependency", b =>
                {
                    // For a Guid key, ValueGeneratedOnAdd lets EF Core create the id on the client
                    // when an entity is added.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("id");

                    b.Property<int?>("EndVersionId")
                        .HasColumnType("integer")
                        .HasColumnName("end_version_id");

                    b.Property<Guid>("SourceTimeSeriesId")
                        .HasColumnType("uuid")
                        .HasColumnName("source_time_series_id");

                    b.Property<int>("StartVersionId")
                        .HasColumnType("integer")
                        .HasColumnName("start_version_id");

                    b.Property<Guid>("TargetTimeSeriesId")
                        .HasColumnType("uuid")
                        .HasColumnName("target_time_series_id");

                    b.HasKey("Id")
                        .HasName("pk_time_series_dependencies");

                    b.HasIndex("SourceTimeSeriesId")
                        .HasDatabaseName("ix_time_series_dependencies_source_time_series_id");

                    b.HasIndex("TargetTimeSeriesId")
                        .HasDatabaseName("ix_time_series_dependencies_target_time_series_id");

                    // The table and schema names must match those in Up, or the model and database
                    // diverge.
                    b.ToTable("TimeSeriesDependencies", "em2s");
                });
        }
    }
}
