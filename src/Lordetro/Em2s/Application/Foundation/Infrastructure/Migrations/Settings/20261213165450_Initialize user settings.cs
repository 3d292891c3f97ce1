/*
 * Creates em2s.UserSettings on PostgreSQL: one row per user id holding that user's settings as a
 * JSON string in a nullable text column.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Settings
{
    /// <inheritdoc />
    public partial class Initializeusersettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            migrationBuilder.CreateTable(
                name: "UserSettings",
                schema: "em2s",
                columns: table => new
                {
                    user_id = table.Column<string>(type: "text", nullable: false),
                    json_settings = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // Keyed on user_id alone, so each user has at most one settings row, and a row
                    // may exist with json_settings null.
                    table.PrimaryKey("pk_user_settings", x => x.user_id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops only the table; the em2s schema stays for the other tables.
            migrationBuilder.DropTable(
                name: "UserSettings",
                schema: "em2s");
        }
    }
}
