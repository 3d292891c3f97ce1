/*
 * Creates em2s.MessageAreaSystemMessageNotification on PostgreSQL, one row per system message
 * notification with its definition key, integer severity, required end date, parameters and
 * optional hierarchy node and attributes.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.SystemMessageNotification
{
    /// <inheritdoc />
    public partial class Initializesystemmessagenotifications : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Parameters and Attributes are each a single text column, so any structured value has
            // to be held as one string; Attributes and HierarchyNodeId may be null while every
            // other column is required.
            migrationBuilder.CreateTable(
                name: "MessageAreaSystemMessageNotification",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    DefinitionKey = table.Column<string>(type: "text", nullable: false),
                    Severity = table.Column<int>(type: "integer", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Parameters = table.Column<string>(type: "text", nullable: false),
                    HierarchyNodeId = table.Column<Guid>(type: "uuid", nullable: true),
                    Attributes = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Keyed on the caller-supplied Guid id; nothing here is generated by the
                    // database.
                    table.PrimaryKey("pk_message_area_system_message_notification", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "MessageAreaSystemMessageNotification",
                schema: "em2s");
        }
    }
}
