/*
 * Creates the PostgreSQL tables for user-defined profiles and their assignment: Profile,
 * ProfilePermission, UserRole and UserProfile, all in the em2s schema. Only ProfilePermission has
 * a foreign key, to Profile; UserProfile.profile_id and the user and role columns are plain text
 * with no constraint, so the database does not check that they name existing rows. Down drops the
 * tables in reverse of that dependency.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Authorization
{
    /// <inheritdoc />
    public partial class Initializeauthorization : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Holds id and display name only; a profile's permissions live in ProfilePermission
            // rows.
            migrationBuilder.CreateTable(
                name: "Profile",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<string>(type: "text", nullable: false),
                    name = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // Profile ids are caller-supplied text with no database-side generation.
                    table.PrimaryKey("pk_profile", x => x.id);
                });

            migrationBuilder.CreateTable(
                name: "UserProfile",
                schema: "em2s",
                columns: table => new
                {
                    user_id = table.Column<string>(type: "text", nullable: false),
                    entity_id = table.Column<Guid>(type: "uuid", nullable: false),
                    profile_id = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // The key spans all three columns, so a user may hold several profiles on one
                    // node and one profile on several nodes, but each triple only once.
                    table.PrimaryKey("pk_user_profile", x => new { x.user_id, x.entity_id, x.profile_id });
                });

            migrationBuilder.CreateTable(
                name: "UserRole",
                schema: "em2s",
                columns: table => new
                {
                    user_id = table.Column<string>(type: "text", nullable: false),
                    role_id = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // One row per role a user holds; assigning the same role twice violates this
                    // key.
                    table.PrimaryKey("pk_user_role", x => new { x.user_id, x.role_id });
                });

            migrationBuilder.CreateTable(
                name: "ProfilePermission",
                schema: "em2s",
                columns: table => new
                {
                    profile_id = table.Column<string>(type: "text", nullable: false),
                    permission_id = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("pk_profile_permission", x => new { x.profile_id, x.permission_id });
                    // Cascade means deleting a Profile row also deletes its permission rows.
                    table.ForeignKey(
                        name: "fk_profile_permission_profile_profile_id",
                        column: x => x.profile_id,
                        principalSchema: "em2s",
                        principalTable: "Profile",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first because its foreign key references Profile; dropping Profile while
            // this table exists would fail.
            migrationBuilder.DropTable(
                name: "ProfilePermission",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "UserProfile",
                schema: "em2s");

            migrationBuilder.DropTable(
                name: "UserRole",
                schema: "em2s");

            // Last, once nothing references it.
            migrationBuilder.DropTable(
                name: "Profile",
                schema: "em2s");
        }
    }
}
