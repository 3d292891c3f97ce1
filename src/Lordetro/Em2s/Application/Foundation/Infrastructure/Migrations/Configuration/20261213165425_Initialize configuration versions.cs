/*
 * Creates the ConfigurationVersion and Simulation tables in the em2s schema on PostgreSQL. Both
 * use database-generated integer ids; GENERATED BY DEFAULT identity lets an insert still supply an
 * explicit id. Neither table has a foreign key: previous_id and configuration_version_id are plain
 * integers, so Down can drop the two tables in either order.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Configuration
{
    /// <inheritdoc />
    public partial class Initializeconfigurationversions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Nullable columns are previous_id, end_date, last_validation_time and user_id, so a
            // version may have no predecessor, no end, no validation yet and no user; the other
            // timestamps and save_all_entities_required must always be set.
            migrationBuilder.CreateTable(
                name: "ConfigurationVersion",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    previous_id = table.Column<int>(type: "integer", nullable: true),
                    start_date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    end_date = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    name = table.Column<string>(type: "text", nullable: false),
                    description = table.Column<string>(type: "text", nullable: false),
                    last_changes_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    last_auto_configuration_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    last_validation_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    save_all_entities_required = table.Column<bool>(type: "boolean", nullable: false),
                    user_id = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Keyed on id alone; nothing makes name unique.
                    table.PrimaryKey("pk_configuration_version", x => x.id);
                });

            // Each simulation must carry a configuration_version_id, but the database does not
            // check that such a version exists.
            migrationBuilder.CreateTable(
                name: "Simulation",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    name = table.Column<string>(type: "text", nullable: false),
                    configuration_version_id = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // Simulation ids come from their own identity sequence, independent of
                    // ConfigurationVersion ids.
                    table.PrimaryKey("pk_simulation", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign key ties the tables, so dropping ConfigurationVersion first does not
            // fail.
            migrationBuilder.DropTable(
                name: "ConfigurationVersion",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "Simulation",
                schema: "em2s");
        }
    }
}
