/*
 * Defines the row shape of the em2s.AnalyticView table: the view's JSON plus columns copied from
 * it for filtering, and timestamps set by the repository.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Workspace;

[Table("AnalyticView", Schema = "em2s")]
public class DbAnalyticView
{
    [Key]
    public Guid AnalyticViewId { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// Null is rejected but an empty string is allowed; the repository stores a null owner as empty
    /// on insert.
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    public string Owner { get; set; }

    /// <summary>
    /// Holds the whole serialized view; reads rebuild the view from this column alone.
    /// </summary>
    public string RawAnalyticView { get; set; }

    public bool IsPublic { get; set; }

    public Guid HierarchyNodeId { get; set; }
}
