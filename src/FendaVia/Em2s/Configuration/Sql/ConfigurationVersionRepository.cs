/*
 * Base class for the provider-specific configuration version repositories. It implements adding,
 * querying and updating versions on the shared ConfigurationDatabaseContext, and leaves closing,
 * resetting, statistics and deletion to subclasses. The conversion helpers copy versions between
 * the ConfigurationVersionInfo model and the ConfigurationVersionDatabase entity and mark the
 * dates as UTC in both directions. Add and Update each call SaveChanges at once, so each call is
 * its own save.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s.Configuration.MultiUser;
using Lordetro.Em2s.Application.Configuration;

namespace FendaVia.Em2s.Configuration.Sql
{
    internal abstract class ConfigurationVersionRepository : IConfigurationVersionRepository
    {
        /// <summary>
        /// Set once by the subclass constructor. All operations here read and save through it.
        /// </summary>
        protected readonly ConfigurationDatabaseContext Context;
    
        public abstract void CloseUserVersion(ConfigurationUser user);

		public abstract UserModificationStats GetUserModificationStats(ConfigurationUser user);

		public abstract void ResetUserModifications(ConfigurationUser user);

		public abstract void Delete(int id);

		protected ConfigurationVersionRepository(ConfigurationDatabaseContext context)
        {
            Context = context;
        }

        /// <summary>
        /// The Id is read after SaveChanges, so any key the database assigns on insert is the one
        /// returned.
        /// </summary>
        public int Add(ConfigurationVersionInfo version)
        {
            ValidationHelper.IsNotNull(version, nameof(version));

            ConfigurationVersionDatabase versionDatabase = ConvertToConfigurationVersionDatabase(version);

            Context.ConfigurationVersions.Add(versionDatabase);

            Context.SaveChanges();

            return versionDatabase.Id;
        }

        /// <summary>
        /// With no VersionId in the criteria, every version is returned. Each result is flagged if
        /// any simulation references it: for versions 1 and 2 and one simulation with
        /// ConfigurationVersionId 2, the flags are false and true.
        /// </summary>
        public ConfigurationVersionInfo[] Get(ConfigurationVersionCriteria criteria)
        {
            ValidationHelper.IsNotNull(criteria, nameof(criteria));

            IQueryable<ConfigurationVersionDatabase> query = Context.ConfigurationVersions;

            if (criteria.VersionId.HasValue)
            {
                query = query.Where(v => v.Id == criteria.VersionId.Value);
            }

            var requests = new List<(ConfigurationVersionDatabase, bool)>();

            // All simulations are loaded into memory once, and each version is checked against
            // this list. No query runs per version.
            var simulations = Context.Simulations.ToList();

            foreach (var v in query)
            {
                requests.Add((v, simulations.Any(s => s.ConfigurationVersionId == v.Id)));
            }


            return requests.Select(versionDatabase => ConvertToConfigurationVersionInfo(versionDatabase.Item1, versionDatabase.Item2)).ToArray();
        }

        public void Update(ConfigurationVersionInfo version)
        {
            ValidationHelper.IsNotNull(version, nameof(version));
            ValidationHelper.IsNotNull(version.Id, nameof(version.Id));

            // SingleOrDefault throws if more than one row matches. No match leads to
            // ConfigurationVersionNotFoundException, whose message includes the id.
            ConfigurationVersionDatabase? configurationVersionDatabase = Context.ConfigurationVersions.SingleOrDefault(v => v.Id == version.Id);

            if (configurationVersionDatabase == null)
            {
                throw new ConfigurationVersionNotFoundException(StringHelper.FormatCurrentCulture(ConfigurationResources.ConfigurationVersionDoesNotExist, version.Id));
            }

            // Overwrites the fields of the tracked entity in place, so the following SaveChanges
            // writes them as an update.
            ConvertToConfigurationVersionDatabase(version, configurationVersionDatabase);

            Context.SaveChanges();
        }

        /// <summary>
        /// EndDate and LastValidationTime go through DateTimeHelper.SpecifyKind, while the other
        /// times use DateTime.SpecifyKind directly.
        /// </summary>
        private static ConfigurationVersionInfo ConvertToConfigurationVersionInfo(ConfigurationVersionDatabase versionDatabase, bool isLinkedToSimulations)
        {
            var additionalInfo = new ConfigurationVersionAdditionalInfo
            {
                EndDate = DateTimeHelper.SpecifyKind(versionDatabase.EndDate, DateTimeKind.Utc),
                Description = versionDatabase.Description,
                IsLinkedToSimulations = isLinkedToSimulations,
                LastChangesTime = DateTime.SpecifyKind(versionDatabase.LastChangesTime, DateTimeKind.Utc),
                LastAutoConfigurationTime = DateTime.SpecifyKind(versionDatabase.LastAutoConfigurationTime, DateTimeKind.Utc),
                LastValidationTime = DateTimeHelper.SpecifyKind(versionDatabase.LastValidationTime, DateTimeKind.Utc),
                SaveAllEntitiesRequired = versionDatabase.SaveAllEntitiesRequired,
                UserId = versionDatabase.UserId
            };

            // Writes the UTC-marked StartDate back onto the entity itself before building the
            // result from it.
            versionDatabase.StartDate = DateTime.SpecifyKind(versionDatabase.StartDate, DateTimeKind.Utc);

            return new ConfigurationVersionInfo(versionDatabase.Id, versionDatabase.PreviousId, versionDatabase.Name, versionDatabase.StartDate, additionalInfo);
        }

        /// <summary>
        /// Id is never copied. Add leaves it for the save to fill in, and Update keeps the entity's
        /// existing key.
        /// </summary>
        private void ConvertToConfigurationVersionDatabase(ConfigurationVersionInfo version, ConfigurationVersionDatabase versionDatabase)
        {
            versionDatabase.EndDate = DateTimeHelper.SpecifyKind(version.EndDate, DateTimeKind.Utc);
            versionDatabase.PreviousId = version.PreviousId;
            versionDatabase.Name = version.Name;
            versionDatabase.StartDate = DateTime.SpecifyKind(version.StartDate, DateTimeKind.Utc);
            versionDatabase.Description = version.Description;
            versionDatabase.LastChangesTime = DateTime.SpecifyKind(version.LastChangesTime, DateTimeKind.Utc);
            versionDatabase.LastAutoConfigurationTime = DateTime.SpecifyKind(version.LastAutoConfigurationTime, DateTimeKind.Utc);
            versionDatabase.LastValidationTime = DateTimeHelper.SpecifyKind(version.LastValidationTime, DateTimeKind.Utc);
            versionDatabase.SaveAllEntitiesRequired = version.SaveAllEntitiesRequired;
            versionDatabase.UserId = version.UserId;
        }

        /// <summary>
        /// Used by Add to build a new, untracked entity from the model.
        /// </summary>
        private ConfigurationVersionDatabase ConvertToConfigurationVersionDatabase(ConfigurationVersionInfo version)
        {
            var versionDatabase = new ConfigurationVersionDatabase();

            ConvertToConfigurationVersionDatabase(version, versionDatabase);

            return versionDatabase;
        }
    }
}
