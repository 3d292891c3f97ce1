/*
 * Stores configuration versions in PostgreSQL through the shared base repository and keeps only
 * the version-level operations. The three user operations throw NotSupportedException for any
 * argument, so only callers that need no per-user modifications can use this repository. Delete
 * looks the version up by id and throws ConfigurationVersionNotFoundException with the formatted
 * message when there is none. Otherwise it removes the version and saves at once, so the call
 * itself commits the deletion.
 */
using Lordetro.Em2s.Application.Configuration;

namespace FendaVia.Em2s.Configuration.Sql
{
    /// <summary>
    /// PostgreSQL configuration versions. PostgreSQL keeps no per-user modifications, so the user
    /// operations are not supported.
    /// </summary>
    internal class PostgresConfigurationVersionRepository : ConfigurationVersionRepository
    {
        public PostgresConfigurationVersionRepository(ConfigurationDatabaseContext context)
            : base(context)
        {
        }

        public override void CloseUserVersion(ConfigurationUser user)
        {
            throw new NotSupportedException();
        }

        public override UserModificationStats GetUserModificationStats(ConfigurationUser user)
        {
            throw new NotSupportedException();
        }

        public override void ResetUserModifications(ConfigurationUser user)
        {
            throw new NotSupportedException();
        }

        public override void Delete(int id)
        {
            // SingleOrDefault also throws if more than one version has this id.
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
