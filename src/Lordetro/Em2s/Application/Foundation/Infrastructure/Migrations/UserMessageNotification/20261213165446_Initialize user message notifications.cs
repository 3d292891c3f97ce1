/*
 * Creates em2s.MessageAreaUserMessageNotification on PostgreSQL, one row per message with an
 * integer severity, its text and a required start and end date.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.UserMessageNotification
{
    /// <inheritdoc />
    public partial class Initializeusermessagenotifications : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Unlike the system notification table, rows carry a free-text Message rather than a
            // definition key and parameters, and both StartDate and EndDate are required.
            migrationBuilder.CreateTable(
                name: "MessageAreaUserMessageNotification",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    Severity = table.Column<int>(type: "integer", nullable: false),
                    Message = table.Column<string>(type: "text", nullable: false),
                    StartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Keyed on the Guid id, which has no database-side generation, so every insert
                    // supplies it.
                    table.PrimaryKey("pk_message_area_user_message_notification", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "MessageAreaUserMessageNotification",
                schema: "em2s");
        }
    }
}
