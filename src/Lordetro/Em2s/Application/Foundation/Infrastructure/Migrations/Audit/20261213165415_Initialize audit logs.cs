/*
 * EF Core migration for PostgreSQL through Npgsql that creates the AuditLogs table in the em2s
 * schema. Up ensures the schema first so the table create works on an empty database; Down drops
 * only the table, leaving the schema that the other migrations here also create and use.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Audit
{
    /// <inheritdoc />
    public partial class Initializeauditlogs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Columns follow AuditLogModel; its object[] Parameters lands in a single text column,
            // so it has to be converted to a string on the way in and back.
            migrationBuilder.CreateTable(
                name: "AuditLogs",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    User = table.Column<string>(type: "text", nullable: false),
                    LogTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CategoryKey = table.Column<string>(type: "text", nullable: false),
                    ActionKey = table.Column<string>(type: "text", nullable: false),
                    Parameters = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // The database-generated id is the only key, so identical log entries may be
                    // stored more than once.
                    table.PrimaryKey("pk_audit_logs", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AuditLogs",
                schema: "em2s");
        }
    }
}
