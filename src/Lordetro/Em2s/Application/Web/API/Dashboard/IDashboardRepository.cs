/*
 * Storage contract for dashboards: whole AquavizDashboard objects by id or by DashboardQuery, and
 * the descriptive AquavizDashboardInfo part on its own.
 */
using Lordetro.Em2s.Application.Dashboard.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

public interface IDashboardRepository
{
    Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default);

    Task<AquavizDashboard> GetAsync(Guid id, CancellationToken cancellationToken = default);

    Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes several hierarchy node ids at once and returns only the descriptive part of the
    /// dashboards.
    /// </summary>
    Task<IEnumerable<AquavizDashboardInfo>> GetDashboardInfoAsync(IEnumerable<Guid> hierarchyNodeIds, CancellationToken cancellationToken = default);

    Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard, CancellationToken cancellationToken = default);

    Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo, CancellationToken cancellationToken = default);
}
