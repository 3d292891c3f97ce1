using FendaVia.Em2s.TimeSeries.DataSamples;

namespace FendaVia.Em2s.TimeSeries.CommentManagement;

/// <summary>
/// SQL Server comments on data samples.
/// </summary>
internal class SqlDataSamplesCommentRepository : IDataSamplesCommentRepository
{
    public SqlDataSamplesCommentRepository(string connectionString)
    {
        this.ConnectionString = connectionString;
    }

    public string ConnectionString { get; }
}
