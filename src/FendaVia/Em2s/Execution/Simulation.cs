namespace FendaVia.Em2s.Execution;

/// <summary>
/// A stored simulation, known by its id.
/// </summary>
public class Simulation
{
    public Simulation(int id)
    {
        this.Id = id;
    }

    public int Id { get; }
}
