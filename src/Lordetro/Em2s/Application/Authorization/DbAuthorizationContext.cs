/*
 * Maps the authorization tables in the em2s schema: profiles, their permissions, user profiles and
 * user roles. It also supplies a design-time factory built on the Postgres base factory. Only
 * profiles own a child collection; the other rows stand alone and are found by their composite
 * keys.
 */
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Authorization
{
    internal class DbAuthorizationContext : DbContext
    {
        public DbAuthorizationContext(DbContextOptions<DbAuthorizationContext> options)
            : base(options)
        {
        }

        public virtual DbSet<PersistedProfile> Profile => Set<PersistedProfile>();

        public virtual DbSet<PersistedUserProfile> UserProfile => Set<PersistedUserProfile>();

        public virtual DbSet<PersistedUserRole> UserRole => Set<PersistedUserRole>();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<PersistedProfile>(builder =>
            {
                builder.HasKey(p => p.Id);
                // Permission rows belong to their profile and go when it goes.
                builder.HasMany(p => p.Permissions).WithOne().HasForeignKey(p => p.ProfileId);
                builder.ToTable("Profile", schema: "em2s");
            });
            modelBuilder.Entity<PersistedProfilePermission>(builder =>
            {
                // A permission can appear at most once per profile, and ProfileId, part of this
                // key, is also the foreign key of the relationship above.
                builder.HasKey(p => new { p.ProfileId, p.PermissionId });
                builder.ToTable("ProfilePermission", schema: "em2s");
            });
            modelBuilder.Entity<PersistedUserProfile>(builder =>
            {
                // There is one row per user, node and profile: a user holding the same profile on
                // two nodes has two rows, and adding the same triple twice breaks the key.
                builder.HasKey(p => new { p.UserId, p.EntityId, p.ProfileId });
                builder.ToTable("UserProfile", schema: "em2s");
            });
            modelBuilder.Entity<PersistedUserRole>(builder =>
            {
                builder.HasKey(p => new { p.UserId, p.RoleId });
                builder.ToTable("UserRole", schema: "em2s");
            });
        }
    }

    [ExcludeFromCodeCoverage]
    internal class DbAuthorizationContextFactory : FendaVia.Em2s.BasePostgresDbContextFactory<DbAuthorizationContext>
    {
        public DbAuthorizationContextFactory() : base(opt => new DbAuthorizationContext(opt))
        {
        }
    }
}
