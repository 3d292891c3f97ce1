/*
 * Message text for execution errors, with a composite-format placeholder to fill.
 */
namespace FendaVia.Em2s.Execution;

internal static class ExecutionResources
{
    public const string SimulationDoesNotExist = "The simulation {0} does not exist.";
}
