using FendaVia.Em2s.TimeSeries.DataSamples;

namespace Lordetro.Em2s.TimeSeries.PostgreSql.Comments;

/// <summary>
/// PostgreSQL comments on data samples.
/// </summary>
internal class PostgreSqlDataSamplesCommentRepository : IDataSamplesCommentRepository
{
}
