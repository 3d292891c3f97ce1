using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Dashboard;

[Table("Dashboard", Schema = "em2s")]
internal class DashboardEntity
{
    /// <summary>
    /// Copies the model's key, node, tags and owner into columns and keeps the full model as JSON
    /// in RawDashboard; both timestamps start at the same UTC instant.
    /// </summary>
    public DashboardEntity(AquavizDashboard dashboard)
    {
        DashboardId = dashboard.DashboardId;
        HierarchyNodeId = dashboard.HierarchyNodeId;
        // ToList copies the tags, so later changes to the model's tag collection do not reach this
        // entity until Update runs.
        Tags = dashboard.Tags.ToList();
        CreatedOn = DateTime.UtcNow;
        ModifiedOn = CreatedOn;
        // A missing Attributes dictionary or missing "Owner" key gives an empty owner, which the
        // Required attribute accepts because empty strings are allowed.
        if (dashboard.Attributes != null && dashboard.Attributes.TryGetValue(DashboardRepositoryConsts.OwnerAttributeKey, out var owner))
        {
            Owner = owner;
        }
        else
        {
            Owner = string.Empty;
        }
        RawDashboard = DashboardConverter.Serialize(dashboard);
    }

    /// <summary>
    /// Parameterless constructor for Entity Framework materialisation; non-null defaults keep the
    /// two string columns from being null.
    /// </summary>
    public DashboardEntity()
    {
        Owner = string.Empty;
        RawDashboard = string.Empty;
    }

    /// <summary>
    /// Gets or sets the creation Date.
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// Gets or sets the Unique Id of the dashboard.
    /// </summary>
    [Key]
    public Guid DashboardId { get; set; }

    /// <summary>
    /// Gets or sets the modified Date.
    /// </summary>
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// Gets or sets the Owner of the dashboard.
    /// </summary>
    [Required(AllowEmptyStrings = true)]
    public string Owner { get; set; }

    /// <summary>
    /// Gets or sets the raw Dashboard as Json.
    /// </summary>
    public string RawDashboard { get; set; }

    /// <summary>
    /// Gets or sets the Unique hierarchy id the dashboard is attached to (null value for global).
    /// </summary>
    public Guid HierarchyNodeId { get; set; }

    /// <summary>
    /// Gets the dashboard tags.
    /// </summary>
    public List<string> Tags { get; set; }

    /// <summary>
    /// Updates the specified dashboard.
    /// </summary>
    /// <param name="dashboard">The dashboard.</param>
    internal void Update(AquavizDashboard dashboard)
    {
        // Replaces the stored JSON, node and tags; CreatedOn is left as it was.
        ModifiedOn = DateTime.UtcNow;
        RawDashboard = DashboardConverter.Serialize(dashboard);
        HierarchyNodeId = dashboard.HierarchyNodeId;
        Tags = dashboard.Tags.ToList();
        // The owner is only replaced when the attribute is present and differs ignoring case, so
        // an absent "Owner" attribute keeps the stored owner rather than clearing it.
        if (dashboard.Attributes != null && dashboard.Attributes.TryGetValue(DashboardRepositoryConsts.OwnerAttributeKey, out var owner) && !owner.Equals(Owner, StringComparison.OrdinalIgnoreCase))
        {
            // Update the owner if provided in the attributes
            Owner = owner;
        }
    }

    /// <summary>
    /// Updates the specified dashboard from info.
    /// </summary>
    /// <param name="dashboard">The dashboard map.</param>
    internal void UpdateInfo(AquavizDashboardInfo dashboard)
    {
        ModifiedOn = DateTime.UtcNow;
        // Reads the stored JSON back so only the descriptive fields change and the widgets and
        // other content are kept.
        var currentDashboard = DashboardConverter.Deserialize<AquavizDashboard>(RawDashboard);
        if (currentDashboard == null)
        {
            throw new InvalidOperationException("Unable to deserialize the dashboard from the RawDashboard property");
        }
        else
        {
            currentDashboard.Name = dashboard.Name;
            currentDashboard.Description = dashboard.Description;
            currentDashboard.IsReadOnly = dashboard.IsReadOnly;
            currentDashboard.HierarchyNodeId = dashboard.HierarchyNodeId;
            currentDashboard.Tags = dashboard.Tags;
            // The null-forgiving operator only silences the compiler; a null Period is written
            // into the model as it is.
            currentDashboard.Period = dashboard.Period!;
            currentDashboard.TimeMode = dashboard.TimeMode;

            // The node and tag columns are set from the same info as the JSON, so the columns and
            // the stored JSON stay in step.
            HierarchyNodeId = dashboard.HierarchyNodeId;
            Tags = dashboard.Tags.ToList();
            RawDashboard = DashboardConverter.Serialize(currentDashboard);
        }
    }
}
