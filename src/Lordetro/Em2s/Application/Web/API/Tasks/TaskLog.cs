namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// One log line of a task run.
/// </summary>
public record TaskLog(DateTime Time, string Message);
