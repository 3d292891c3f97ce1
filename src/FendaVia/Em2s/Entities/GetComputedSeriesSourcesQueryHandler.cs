namespace FendaVia.Em2s.Entities;

using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.Dependencies;

internal class GetComputedSeriesSourcesQueryHandler : EntitiesQueryHandler<GetComputedSeriesSourcesQuery, TimeSeriesBase>
{
    private readonly IModelMetadata modelMetadata;
    private readonly IEntityDocumentRepository entityDocumentRepository;
    private readonly ITimeSeriesDependenciesRepository timeSeriesDependenciesRepository;

    public GetComputedSeriesSourcesQueryHandler(IModelMetadata modelMetadata,
                                                IEntityDocumentRepository entityDocumentRepository,
                                                ITimeSeriesDependenciesRepository timeSeriesDependenciesRepository)
    {
        this.modelMetadata = modelMetadata;
        this.entityDocumentRepository = entityDocumentRepository;
        this.timeSeriesDependenciesRepository = timeSeriesDependenciesRepository;
    }

    protected override async Task<IReadOnlyList<TimeSeriesBase>> HandleAsync(GetComputedSeriesSourcesQuery query)
    {
        //1 - Get the predecessors of the time series
        var predecessors = await this.timeSeriesDependenciesRepository.GetPredecessorsIdentifiersAsync(query.TimeSeriesId);

        //2 - Return empty if we have no predecessors
        if (predecessors.Count == 0)
        {
            return [];
        }

        //3 - Build the objects criteria for the time series
        var criteria = new ObjectCriteria();
        // Includes subtypes, so a predecessor stored as a derived series type still matches.
        criteria.Types.AddRange(this.modelMetadata.GetTypesAndTheirChildren([typeof(TimeSeriesBase)])); //Make sure we only get what we want
        criteria.ObjectIds.AddRange(predecessors); //Make sure we get only the identified objects

        //4 - Query everything
        return this.entityDocumentRepository.GetEntitiesByCriteria(criteria)
                                            .OfType<TimeSeriesBase>()
                                            .ToArray();
    }
}
