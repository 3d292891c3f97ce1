namespace FendaVia.Em2s.Execution;

public interface ISimulationRepository
{
    /// <summary>
    /// Throws <see cref="SimulationNotFoundException"/> when the simulation does not exist.
    /// </summary>
    void Delete(Simulation simulation);

    /// <summary>
    /// Matching simulations in ascending id order.
    /// </summary>
    SimulationInfo[] Get(SimulationCriteria query);

    /// <summary>
    /// Inserts when the Id is null, otherwise updates; returns the simulation's id.
    /// </summary>
    int Save(SimulationInfo simulation);
}
