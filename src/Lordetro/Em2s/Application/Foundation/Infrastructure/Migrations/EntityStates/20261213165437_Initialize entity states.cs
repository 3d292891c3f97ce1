/*
 * Creates em2s.EntityStates, the table behind IEntityStatesRepository, holding one text value per
 * entity id, property name and simulation id on PostgreSQL.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.EntityStates
{
    /// <inheritdoc />
    public partial class Initializeentitystates : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.EnsureSchema(
                name: "em2s");

            migrationBuilder.CreateTable(
                name: "EntityStates",
                schema: "em2s",
                columns: table => new
                {
                    id = table.Column<Guid>(type: "uuid", nullable: false),
                    property = table.Column<string>(type: "text", nullable: false),
                    simulation_id = table.Column<int>(type: "integer", nullable: false),
                    value = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    // The three-column key allows one value per property of an entity in each
                    // simulation, matching the add-or-replace rule of SetStatesAsync; live states
                    // share it with simulation_id -1. value is non-nullable text, so each stored
                    // value is held as a string and read back as the type given in EntityProperty.
                    table.PrimaryKey("pk_entity_states", x => new { x.id, x.property, x.simulation_id });
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "EntityStates",
                schema: "em2s");
        }
    }
}
