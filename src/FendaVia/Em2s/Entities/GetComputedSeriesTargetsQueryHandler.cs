namespace FendaVia.Em2s.Entities;

using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.Dependencies;

internal class GetComputedSeriesTargetsQueryHandler : EntitiesQueryHandler<GetComputedSeriesTargetsQuery, TimeSeriesBase>
{
    private readonly IEntityDocumentRepository entityDocumentRepository;
    private readonly IModelMetadata modelMetadata;
    private readonly ITimeSeriesDependenciesRepository timeSeriesDependenciesRepository;

    public GetComputedSeriesTargetsQueryHandler(IEntityDocumentRepository entityDocumentRepository,
                                                IModelMetadata modelMetadata,
                                                ITimeSeriesDependenciesRepository timeSeriesDependenciesRepository)
    {
        this.entityDocumentRepository = entityDocumentRepository;
        this.modelMetadata = modelMetadata;
        this.timeSeriesDependenciesRepository = timeSeriesDependenciesRepository;
    }

    protected override async Task<IReadOnlyList<TimeSeriesBase>> HandleAsync(GetComputedSeriesTargetsQuery query)
    {
        //1 - Get the successors of the time series
        var successors = await this.timeSeriesDependenciesRepository.GetSuccessorsIdentifiersAsync(query.TimeSeriesId);

        //2 - Return empty if we have no successors
        if (successors.Count == 0)
        {
            return [];
        }

        //3 - Build the objects criteria for the time series
        var criteria = new ObjectCriteria();
        // Includes subtypes, so a successor stored as a derived series type still matches.
        criteria.Types.AddRange(this.modelMetadata.GetTypesAndTheirChildren([typeof(TimeSeriesBase)])); //Make sure we only get what we want
        criteria.ObjectIds.AddRange(successors); //Make sure we get only the identified objects

        //4 - Query everything
        return this.entityDocumentRepository.GetEntitiesByCriteria(criteria)
                                            .OfType<TimeSeriesBase>()
                                            .ToArray();
    }
}
