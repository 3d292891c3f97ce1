/*
 * Exception with only a message; ISimulationRepository.Delete documents throwing it for missing
 * simulations.
 */
namespace FendaVia.Em2s.Execution;

public class SimulationNotFoundException : Exception
{
    public SimulationNotFoundException(string message)
        : base(message)
    {
    }
}
