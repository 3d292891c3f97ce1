/*
 * Holds a simulation database's name, which defaults to empty, its id and a configuration version
 * id.
 */
namespace Lordetro.Em2s.Application.Configuration;

internal sealed class SimulationDatabase
{
    public string Name { get; set; } = string.Empty;
    public SimulationDatabase()
    {
    }

    public int Id { get; set; }
    public int ConfigurationVersionId { get; set; }
}
