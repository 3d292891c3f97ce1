/*
 * Creates the em2s.ConnectorStatus table on PostgreSQL, holding one integer status per connector
 * id; Down drops it again and keeps the schema.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.ConnectorStatus
{
    /// <inheritdoc />
    public partial class Initializeconnectorstatus : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            migrationBuilder.CreateTable(
                name: "ConnectorStatus",
                schema: "em2s",
                columns: table => new
                {
                    connector_id = table.Column<Guid>(type: "uuid", nullable: false),
                    status = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // The key is connector_id alone, so a connector has at most one row and a
                    // second insert for the same id fails; changing a status means updating that
                    // row.
                    table.PrimaryKey("pk_connector_status", x => x.connector_id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ConnectorStatus",
                schema: "em2s");
        }
    }
}
