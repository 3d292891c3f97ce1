/*
 * Holds the constant Owner attribute key for dashboard repository code.
 */
namespace Lordetro.Em2s.Application.Dashboard
{
    internal static class DashboardRepositoryConsts
    {
        public const string OwnerAttributeKey = "Owner";
    }
}
