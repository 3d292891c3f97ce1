/*
 * Creates the em2s schema and an AnalyticView table that stores one row per analytic view: a uuid
 * key, creation and modification timestamps, an owner, the view's raw text, a public flag and a
 * hierarchy node id. Up creates the schema and table, and Down removes the table again.
 * BuildTargetModel describes the entity model that the database matches once Up has run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Lordetro.Em2s.Application.Workspace;

#nullable disable

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Migrations.Workspace
{
    /// <inheritdoc />
    [DbContext(typeof(AnalyticViewContext))]
    [Migration("20240626104336_Initialize workspaces")]
    public class Initializeworkspaces : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // EnsureSchema creates em2s only when it is absent, so Up also succeeds on a database
            // that already has the schema.
            migrationBuilder.EnsureSchema(
                name: "em2s");

            // Every column is declared non-nullable, and owner and raw_analytic_view are
            // non-Unicode text, matching the IsRequired and IsUnicode settings in
            // BuildTargetModel.
            migrationBuilder.CreateTable(
                name: "AnalyticView",
                schema: "em2s",
                columns: table => new
                {
                    analytic_view_id = table.Column<Guid>(type: "uuid", nullable: false),
                    created_on = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    modified_on = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    owner = table.Column<string>(type: "text", unicode: false, nullable: false),
                    raw_analytic_view = table.Column<string>(type: "text", unicode: false, nullable: false),
                    is_public = table.Column<bool>(type: "boolean", nullable: false),
                    hierarchy_node_id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the only constraint, so hierarchy_node_id carries no
                    // foreign key or index here.
                    table.PrimaryKey("pk_analytic_view", x => x.analytic_view_id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only the table is dropped; the em2s schema that Up ensured is left in place.
            migrationBuilder.DropTable(
                name: "AnalyticView",
                schema: "em2s");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // These annotations record the model's settings, including the 63-character maximum
            // identifier length that the annotation names.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.4")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // This sets identity-by-default as the model-wide strategy for generated integer
            // columns; the one key here is a Guid, so no column in this table uses it.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            modelBuilder.Entity("Lordetro.Em2s.Application.Workspace.DbAnalyticView", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets Entity Framework Core supply a key
                    // when an entity is added with an empty Guid, rather than the database.
                    b.Property<Guid>("AnalyticViewId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid")
                        .HasColumnName("analytic_view_id");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("created_on");

                    b.Property<Guid>("HierarchyNodeId")
                        .HasColumnType("uuid")
                        .HasColumnName("hierarchy_node_id");

                    b.Property<bool>("IsPublic")
                        .HasColumnType("boolean")
                        .HasColumnName("is_public");

                    b.Property<DateTime>("ModifiedOn")
                        .HasColumnType("timestamp with time zone")
                        .HasColumnName("modified_on");

                    // IsRequired here corresponds to nullable: false on the owner column in Up.
                    b.Property<string>("Owner")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasColumnType("text")
                        .HasColumnName("owner");

                    b.Property<string>("RawAnalyticView")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasColumnType("text")
                        .HasColumnName("raw_analytic_view");

                    b.HasKey("AnalyticViewId")
                        .HasName("pk_analytic_view");

                    // This maps the entity to the same table and schema that Up creates.
                    b.ToTable("AnalyticView", "em2s");
                });
#pragma warning restore 612, 618
        }
    }
}
