/*
 * Creates em2s.DataSampleHistorizationOption on PostgreSQL, a table of four required boolean
 * switches, one for each pairing of observed or forecast data with scalar or binary data. The id
 * is a database-generated identity, and nothing in the table limits how many option rows exist. No
 * System import is needed since no column is a date, time or Guid.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.TimeSeries
{
    /// <inheritdoc />
    public partial class Initializetimeseries : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Each switch is non-nullable, so every row must state all four choices explicitly.
            migrationBuilder.CreateTable(
                name: "DataSampleHistorizationOption",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    enable_for_observed_scalar_data = table.Column<bool>(type: "boolean", nullable: false),
                    enable_for_forecast_scalar_data = table.Column<bool>(type: "boolean", nullable: false),
                    enable_for_observed_binary_data = table.Column<bool>(type: "boolean", nullable: false),
                    enable_for_forecast_binary_data = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_data_sample_historization_option", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops only the table; the em2s schema stays.
            migrationBuilder.DropTable(
                name: "DataSampleHistorizationOption",
                schema: "em2s");
        }
    }
}
