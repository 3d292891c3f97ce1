/*
 * Persists dashboards through an EF Core context, keeping each one as a raw serialized payload
 * that DashboardConverter turns back into AquavizDashboard or AquavizDashboardInfo on read. Id
 * lookups go through SingleOrDefaultAsync, so a missing id gives null, false or
 * KeyNotFoundException depending on the method. The query overload loads every row and filters in
 * memory through FilterFromQuery, which deserializes a row only when attribute checks need it.
 * SaveAsync inserts or updates depending on whether the DashboardId already exists, and each write
 * commits immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.Web.API.Dashboard;

namespace Lordetro.Em2s.Application.Dashboard;

internal class DashboardRepository : IDashboardRepository
{
    private readonly DashboardDbContext context;

    public DashboardRepository(DashboardDbContext context)
    {
        this.context = context;
    }

    public async Task<bool> DeleteAsync(System.Guid id, CancellationToken cancellationToken = default)
    {
        // SingleOrDefaultAsync throws if more than one row shares the id. A missing row returns
        // false without saving anything.
        var entity = await context.Dashboards.SingleOrDefaultAsync(dashboard => dashboard.DashboardId == id, cancellationToken);

        if (entity == null)
        {
            return false;
        }

        context.Dashboards.Remove(entity);
        await context.SaveChangesAsync(cancellationToken);

        return true;
    }

    public Task<AquavizDashboard> GetAsync(System.Guid id, CancellationToken cancellationToken = default)
    {
        // The stored payload is deserialized in the projection, and the result is null when no row
        // matches.
        return context
            .Dashboards
            .Where(dashboardSqlEntity => dashboardSqlEntity.DashboardId == id)
            .Select(dashboardSqlEntity => DashboardConverter.Deserialize<AquavizDashboard>(dashboardSqlEntity.RawDashboard))
            .SingleOrDefaultAsync(cancellationToken);
    }

    public async Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query, CancellationToken cancellationToken = default)
    {
        // Every row is loaded because FilterFromQuery runs in memory. The returned Where/Select is
        // deferred, so filtering and deserialization happen only when the caller enumerates it.
        var dashboards = await context.Dashboards.ToListAsync(cancellationToken);

        return dashboards
            .Where(d => FilterFromQuery(d, query))
            .Select(d => DashboardConverter.Deserialize<AquavizDashboard>(d.RawDashboard));
    }

    public async Task<IEnumerable<AquavizDashboardInfo>> GetDashboardInfoAsync(IEnumerable<System.Guid> hierarchyNodeIds,
        CancellationToken cancellationToken = default)
    {
        // Rows are filtered by hierarchy node in the query itself, so an empty id set yields no
        // dashboards.
        var entities = await context.Dashboards.AsQueryable().Where(d => hierarchyNodeIds.Contains(d.HierarchyNodeId))
            .ToListAsync(cancellationToken);
        return entities.Select(d => DashboardConverter.Deserialize<AquavizDashboardInfo>(d.RawDashboard));
    }

    public async Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard, CancellationToken cancellationToken = default)
    {
        var existingEntity = await context.Dashboards
            .Where(dashboardSqlEntity => dashboardSqlEntity.DashboardId == dashboard.DashboardId)
            .SingleOrDefaultAsync(cancellationToken);

        if (existingEntity != null)
        {
            // An existing row is updated in place through the tracked entity. Otherwise a new
            // entity is added, so the same id never produces two rows.
            existingEntity.Update(dashboard);
        } else
        {
            existingEntity = new DashboardEntity(dashboard);
            context.Dashboards.Add(existingEntity);
        }

        await context.SaveChangesAsync(cancellationToken);

        // Returns the caller's object, not a reload of the stored row.
        return dashboard;
    }

    public async Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo,
        CancellationToken cancellationToken = default)
    {
        var entity = await context.Dashboards.Where(dashboardSqlEntity => dashboardSqlEntity.DashboardId == dashboardInfo.DashboardId)
            .SingleOrDefaultAsync(cancellationToken);
        if (entity == null)
        {
            // Unlike DeleteAsync, a missing id is an error here rather than a false result.
            throw new KeyNotFoundException($"Dashboard with id '{dashboardInfo.DashboardId}' not found");

        }
        entity.UpdateInfo(dashboardInfo);
        await context.SaveChangesAsync(cancellationToken);
        return dashboardInfo;
    }

    private static bool FilterFromQuery(DashboardEntity dashboardEntity, DashboardQuery query)
    {
        // Without custom attributes, only the optional node filter applies, checked against the
        // entity column with no deserialization. For example, with no HierarchyNodeId, every row
        // passes.
        if (query.CustomAttributes == null || query.CustomAttributes.Count == 0)
        {
            return !query.HierarchyNodeId.HasValue || dashboardEntity.HierarchyNodeId.Equals(query.HierarchyNodeId.Value);
        }

        // The owner check uses the entity column, ignoring case, so "ADMIN" matches "admin".
        if (query.CustomAttributes.TryGetValue(DashboardRepositoryConsts.OwnerAttributeKey, out string? owner) &&
            !dashboardEntity.Owner.Equals(owner, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Deserialization is delayed until the cheaper column checks have passed.
        var dashboard = DashboardConverter.Deserialize<AquavizDashboard>(dashboardEntity.RawDashboard);
        // A dashboard without attributes can never satisfy a non-empty attribute query.
        if (dashboard.Attributes == null || dashboard.Attributes.Count == 0)
        {
            return false;
        }

        // Here the node is compared against the deserialized dashboard, not the entity column.
        if (query.HierarchyNodeId.HasValue &&
            !dashboard.HierarchyNodeId.Equals(query.HierarchyNodeId.Value))
        {
            return false;
        }

        var filterResult = query.CustomAttributes?.Select(o => dashboard.Attributes.Contains(o));

        // Every query entry, the owner entry included, must be found by Attributes.Contains for
        // the row to pass.
        return filterResult != null && filterResult.All(p => p.Equals(true));
    }
}
