/*
 * Creates the em2s.Dashboard table on PostgreSQL, one row per dashboard with its owner,
 * timestamps, hierarchy node and body as text. System.Collections.Generic is imported for the tags
 * column, which maps a List<string> to a PostgreSQL text[] array.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Dashboard
{
    /// <inheritdoc />
    public partial class Initializedashboards : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // dashboard_id has no database-side generation, so every insert must supply its Guid;
            // hierarchy_node_id is required but not a foreign key.
            migrationBuilder.CreateTable(
                name: "Dashboard",
                schema: "em2s",
                columns: table => new
                {
                    dashboard_id = table.Column<Guid>(type: "uuid", nullable: false),
                    created_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    modified_on = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    owner = table.Column<string>(type: "text", nullable: false),
                    raw_dashboard = table.Column<string>(type: "text", nullable: false),
                    hierarchy_node_id = table.Column<Guid>(type: "uuid", nullable: false),
                    tags = table.Column<List<string>>(type: "text[]", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on dashboard_id alone; owner and tags carry no index or uniqueness.
                    table.PrimaryKey("pk_dashboard", x => x.dashboard_id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Dashboard",
                schema: "em2s");
        }
    }
}
