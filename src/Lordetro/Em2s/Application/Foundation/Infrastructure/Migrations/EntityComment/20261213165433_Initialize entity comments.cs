/*
 * Creates the em2s.EntityComment table on PostgreSQL, one row per comment attached to an entity by
 * entity_id, with a category, title, content and an optional time window given by start_time and
 * end_time. entity_id is required but not a foreign key, so the database does not check that the
 * entity exists.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.EntityComment
{
    /// <inheritdoc />
    public partial class Initializeentitycomments : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // created_by and last_author are varchar(200): PostgreSQL rejects a longer value on
            // insert or update instead of truncating it. created_by and created_date are required,
            // while modified_at stays nullable.
            migrationBuilder.CreateTable(
                name: "EntityComment",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    category = table.Column<string>(type: "text", nullable: false),
                    title = table.Column<string>(type: "text", nullable: false),
                    content = table.Column<string>(type: "text", nullable: false),
                    entity_id = table.Column<Guid>(type: "uuid", nullable: false),
                    start_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    end_time = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    created_by = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    created_date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    last_author = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    modified_at = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // The key is the caller-supplied Guid id; nothing is generated by the
                    // database.
                    table.PrimaryKey("pk_entity_comment", x => x.id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "EntityComment",
                schema: "em2s");
        }
    }
}
