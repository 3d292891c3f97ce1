using Microsoft.EntityFrameworkCore;
using Lordetro.Em2s.Application.Configuration;

namespace FendaVia.Em2s.Configuration.Sql
{
    /// <summary>
    /// SQL Server configuration versions, with the per-user modifications kept in the UserObject
    /// and UserObjectProperty tables.
    /// </summary>
    internal class SqlConfigurationVersionRepository : ConfigurationVersionRepository
    {
        public SqlConfigurationVersionRepository(ConfigurationDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Ends, now, every version of the user that has no end date yet.
        /// </summary>
        public override void CloseUserVersion(ConfigurationUser user)
        {
            foreach (var version in Context.ConfigurationVersions.Where(v => v.UserId == user.UserId && v.EndDate == null))
            {
                version.EndDate = DateTime.UtcNow;
            }

            Context.SaveChanges();
        }

        public override UserModificationStats GetUserModificationStats(ConfigurationUser user)
        {
            var stats = Context.GetUserObjectProperties(user.UserId);

            return new UserModificationStats(stats.NbOfModifiedEntities, stats.NbOfModifications);
        }

        /// <summary>
        /// Properties go first, as they belong to objects.
        /// </summary>
        public override void ResetUserModifications(ConfigurationUser user)
        {
            Context.Database.ExecuteSql($"DELETE FROM UserObjectProperty WHERE UserId = {user.UserId}; DELETE FROM UserObject WHERE UserId = {user.UserId};");
        }

        public override void Delete(int id)
        {
            ConfigurationVersionDatabase? version = Context.ConfigurationVersions.SingleOrDefault(v => v.Id == id);

            if (version == null)
            {
                throw new ConfigurationVersionNotFoundException(StringHelper.FormatCurrentCulture(ConfigurationResources.ConfigurationVersionDoesNotExist, id));
            }

            Context.ConfigurationVersions.Remove(version);
            Context.SaveChanges();
        }
    }
}
