/*
 * Stores and reads simulation records through a synchronous EF Core context, converting between
 * SimulationInfo and the SimulationDatabase entity. Save inserts a row when the incoming Id is
 * absent and updates the stored row otherwise. Both Save and Delete throw
 * SimulationNotFoundException when the given Id matches no row. Get narrows the query by each
 * criterion that is set and returns the results ordered by Id.
 */
namespace Lordetro.Em2s.Application.Configuration
{
    using Microsoft.EntityFrameworkCore;
    using FendaVia.Em2s;
    using FendaVia.Em2s.Execution;
    using System.Linq;

    /// <summary>
    /// Simulation repository.
    /// </summary>
    internal sealed class SimulationRepository : ISimulationRepository
    {
        private readonly ConfigurationDatabaseContext context;

        /// <summary>
        /// Constructs an instance of <see cref="SimulationRepository"/> class.
        /// </summary>
        /// <param name="context">Database context</param>
        public SimulationRepository(ConfigurationDatabaseContext context)
        {
            this.context = context;
        }

        /// <inheritdoc/>
        public void Delete(Simulation simulation)
        {
            ValidationHelper.IsNotNull(simulation, nameof(simulation));

            // Only the Id of the passed simulation is used to find the row; its other values are
            // ignored.
            var toBeDeleted = this.context.Simulations.SingleOrDefault(s => s.Id == simulation.Id);

            if (toBeDeleted is null)
            {
                throw new SimulationNotFoundException(StringHelper.FormatCurrentCulture(ExecutionResources.SimulationDoesNotExist, simulation.Id));
            }

            this.context.Simulations.Remove(toBeDeleted);
            this.context.SaveChanges();
        }

        /// <inheritdoc/>
        public SimulationInfo[] Get(SimulationCriteria query)
        {
            ValidationHelper.IsNotNull(query, nameof(query));

            IQueryable<SimulationDatabase> simulations = this.context.Simulations;

            // Each criterion that is set adds another Where, so the filters combine with AND. With
            // none set, every simulation is returned.
            if (query.SimulationId.HasValue)
            {
                simulations = simulations.Where(simulation => simulation.Id == query.SimulationId.Value);
            }

            if (query.VersionId.HasValue)
            {
                simulations = simulations.Where(simulation => simulation.ConfigurationVersionId == query.VersionId.Value);
            }

            if (query.Name != null)
            {
                simulations = simulations.Where(simulation => simulation.Name == query.Name);
            }

            // Ordering runs in the query. AsEnumerable moves the rest into memory, so
            // ConvertToSimulationInfo runs on the loaded rows.
            return [.. simulations.OrderBy(simulation => simulation.Id)
                                  .AsEnumerable()
                                  .Select(ConvertToSimulationInfo)];
        }

        /// <inheritdoc/>
        public int Save(SimulationInfo simulation)
        {
            ValidationHelper.IsNotNull(simulation, nameof(simulation));

            SimulationDatabase simulationDatabase;

            if (!simulation.Id.HasValue)
            {
                // The new entity is added before its values are set. That order is fine because
                // the context tracks it and the values are copied before SaveChanges.
                simulationDatabase = new SimulationDatabase();

                this.context.Simulations.Add(simulationDatabase);
            }
            else
            {
                var storedSimulation = this.context.Simulations.SingleOrDefault(s => s.Id == simulation.Id);

                if (storedSimulation is null)
                {
                    throw new SimulationNotFoundException(StringHelper.FormatCurrentCulture(ExecutionResources.SimulationDoesNotExist, simulation.Id));
                }

                simulationDatabase = storedSimulation;
            }

            // Only the version id and the name are copied. The Id is never written here, so an
            // existing row keeps its key.
            ConvertToSimulationDatabase(simulation, simulationDatabase);
            this.context.SaveChanges();

            // The Id is read after SaveChanges, so a key assigned during the save is the one
            // returned for a new row.
            return simulationDatabase.Id;
        }

        private static void ConvertToSimulationDatabase(SimulationInfo simulation, SimulationDatabase simulationDatabase)
        {
            simulationDatabase.ConfigurationVersionId = simulation.ConfigurationVersionId;
            simulationDatabase.Name = simulation.Name;
        }

        private static SimulationInfo ConvertToSimulationInfo(SimulationDatabase simulationDatabase)
        {
            return new SimulationInfo(simulationDatabase.Id, simulationDatabase.ConfigurationVersionId, simulationDatabase.Name);
        }
    }
}
