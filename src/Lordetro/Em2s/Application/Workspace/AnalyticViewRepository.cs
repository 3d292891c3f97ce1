/*
 * Stores analytic views as serialized JSON in DbAnalyticView rows. The id, owner, public flag and
 * hierarchy node are copied into columns so that queries can filter without deserializing. Reads
 * rebuild views only from RawAnalyticView using System.Text.Json defaults. SaveAsync inserts or
 * updates a row by id. Every method works on the one injected context and commits through
 * SaveChangesAsync.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Workspace;
using System.Text.Json;

namespace Lordetro.Em2s.Application.Workspace;

public class AnalyticViewRepository : IAnalyticViewRepository
{
    private readonly AnalyticViewContext dbContext;

    public AnalyticViewRepository(AnalyticViewContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public async Task<bool> DeleteAsync(Guid id)
    {
        id.IsValidId(nameof(id));

        // SingleOrDefaultAsync throws if more than one row matches; AnalyticViewId is the table
        // key, so at most one row can match.
        DbAnalyticView dbAnalyticView = await dbContext.AnalyticViews.SingleOrDefaultAsync(av => av.AnalyticViewId == id).ConfigureAwait(false);

        if (dbAnalyticView is null)
        {
            // An unknown id is not an error; the caller gets false and nothing is saved.
            return false;
        }

        dbContext.AnalyticViews.Remove(dbAnalyticView);

        await dbContext.SaveChangesAsync().ConfigureAwait(false);

        return true;
    }

    public async Task<AnalyticView> GetAsync(Guid id)
    {
        id.IsValidId(nameof(id));

        DbAnalyticView dbAnalyticView = await dbContext.AnalyticViews.SingleOrDefaultAsync(av => av.AnalyticViewId == id).ConfigureAwait(false);

        // Column values such as CreatedOn are not copied into the result; the view comes entirely
        // from the stored JSON.
        return dbAnalyticView is null ? null : JsonSerializer.Deserialize<AnalyticView>(dbAnalyticView.RawAnalyticView);
    }

    public async Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query)
    {
        query.IsNotNull(nameof(query));

        // The filter runs in the database, and deserialization happens in memory after
        // ToListAsync. For example, User "u1" with IsPublic null returns rows owned by "u1" plus
        // public rows of any owner. A null or empty HierarchyNodeIds applies no node filter.
        return (await dbContext.AnalyticViews
            .Where(av => (string.IsNullOrEmpty(query.User) || av.Owner == query.User || av.IsPublic)
                && (!query.IsPublic.HasValue || av.IsPublic == query.IsPublic.Value)
                && (!query.Id.HasValue || av.AnalyticViewId == query.Id.Value)
                && (query.HierarchyNodeIds == null || query.HierarchyNodeIds.Count == 0 || query.HierarchyNodeIds.Contains(av.HierarchyNodeId)))
            .ToListAsync().ConfigureAwait(false))
            .Select(av => JsonSerializer.Deserialize<AnalyticView>(av.RawAnalyticView))
            .ToList();
    }

    public async Task<AnalyticView> SaveAsync(AnalyticView view)
    {
        view.IsNotNull(nameof(view));

        // An existing row with the same id is updated in place; otherwise a new row is added.
        DbAnalyticView dbAnalyticView = await dbContext.AnalyticViews.SingleOrDefaultAsync(av => av.AnalyticViewId == view.Id).ConfigureAwait(false);

        if (dbAnalyticView is not null)
        {
            Update(dbAnalyticView, view);
        }
        else
        {
            dbAnalyticView = ToDbAnalyticView(view);
            dbContext.AnalyticViews.Add(dbAnalyticView);
        }

        await dbContext.SaveChangesAsync().ConfigureAwait(false);

        // Returns the same instance that was passed in; it is not reloaded from the database.
        return view;
    }

    private static DbAnalyticView ToDbAnalyticView(AnalyticView analyticView)
    {
        analyticView.IsNotNull(nameof(analyticView));

        // One rounded value is used for both timestamps, so a new row starts with CreatedOn equal
        // to ModifiedOn.
        DateTime removedMillis = DateTime.UtcNow.RoundToSeconds();

        // A null Owner is stored as an empty string, which the Required(AllowEmptyStrings = true)
        // column accepts.
        return new DbAnalyticView
        {
            AnalyticViewId = analyticView.Id,
            CreatedOn = removedMillis,
            ModifiedOn = removedMillis,
            Owner = analyticView.Owner ?? string.Empty,
            RawAnalyticView = JsonSerializer.Serialize(analyticView),
            IsPublic = analyticView.IsPublic,
            HierarchyNodeId = analyticView.HierarchyNodeId,
        };
    }

    private static void Update(DbAnalyticView dbAnalyticView, AnalyticView analyticView)
    {
        // CreatedOn is left unchanged on update.
        dbAnalyticView.ModifiedOn = DateTime.UtcNow.RoundToSeconds();
        dbAnalyticView.RawAnalyticView = JsonSerializer.Serialize(analyticView);

        // If stored "OWNER1" meets "owner1", the values are equal ignoring case and the owner is
        // kept. A null new owner makes the condition null, so it is not true and the owner is
        // kept. Any other value replaces it.
        if (!analyticView.Owner?.Equals(dbAnalyticView.Owner, StringComparison.OrdinalIgnoreCase) == true)
        {
            dbAnalyticView.Owner = analyticView.Owner;
        }

        // The public flag and hierarchy node are always overwritten from the view.
        dbAnalyticView.IsPublic = analyticView.IsPublic;
        dbAnalyticView.HierarchyNodeId = analyticView.HierarchyNodeId;
    }
}
