/*
 * Creates a TaskHistory table in the em2s schema using SQL Server column types, the counterpart of
 * the PostgreSQL task history migration that shares its class name in another namespace. Each row
 * records one task run: its task id, name, start and optional end time, duration, integer status,
 * and optional metadata and logs.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.SqlTasksHistory
{
    /// <inheritdoc />
    public partial class Initializetaskshistory : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Id is a SQL Server identity seeded at 1 and stepping by 1. Duration uses the time
            // type, which holds only 00:00:00 to 23:59:59.9999999, so a duration of a day or more
            // cannot be stored, unlike interval in the PostgreSQL table.
            migrationBuilder.CreateTable(
                name: "TaskHistory",
                schema: "em2s",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TaskId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    StartTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    EndTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Duration = table.Column<TimeSpan>(type: "time", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Metadata = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Logs = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TaskHistory", x => x.Id);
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
