using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.EntityStates;

/// <summary>
/// Composite key allows one stored value per entity, property name and simulation. FindAsync takes
/// the key values in this order.
/// </summary>
[Table("EntityStates", Schema = "em2s")]
[PrimaryKey(nameof(Id), nameof(Property), nameof(SimulationId))]
internal record EntityStatesDb
{
    /// <summary>
    ///     The id of the entity.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    ///     The name of the property.
    /// </summary>
    public string Property { get; init; } = string.Empty;

    /// <summary>
    ///     The simulation id.
    /// </summary>
    public int SimulationId { get; init; }

    /// <summary>
    ///     The serialized value.
    /// </summary>
    [Required]
    public string Value { get; set; } = string.Empty;
}
