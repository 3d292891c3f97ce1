/*
 * Storage contract for analytic views; only the query overload returns several views.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace;

public interface IAnalyticViewRepository
{
    Task<bool> DeleteAsync(Guid id);

    Task<AnalyticView> GetAsync(Guid id);

    Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query);

    Task<AnalyticView> SaveAsync(AnalyticView view);
}
