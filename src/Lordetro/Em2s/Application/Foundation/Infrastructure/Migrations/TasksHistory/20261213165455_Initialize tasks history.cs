/*
 * Creates em2s.TaskHistory with PostgreSQL column types and snake_case names: one row per task run
 * with task id, name, start and optional end time, duration, integer status, and optional metadata
 * and logs. Its class name matches the SQL Server task history migration; the separate namespaces
 * keep the two apart.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.TasksHistory
{
    /// <inheritdoc />
    public partial class Initializetaskshistory : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // id is a GENERATED BY DEFAULT identity, so PostgreSQL fills it unless an insert gives
            // a value. duration is an interval, which has no 24-hour ceiling.
            migrationBuilder.CreateTable(
                name: "TaskHistory",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    task_id = table.Column<Guid>(type: "uuid", nullable: false),
                    name = table.Column<string>(type: "text", nullable: false),
                    start_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    end_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    duration = table.Column<TimeSpan>(type: "interval", nullable: true),
                    status = table.Column<int>(type: "integer", nullable: false),
                    metadata = table.Column<string>(type: "text", nullable: true),
                    logs = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // The generated id is the only key; one task_id may therefore appear in many
                    // rows.
                    table.PrimaryKey("pk_task_history", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "TaskHistory",
                schema: "em2s");
        }
    }
}
