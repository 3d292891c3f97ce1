namespace FendaVia.Em2s.Entities;

/// <summary>
/// Base of the entity query handlers.
/// </summary>
public abstract class EntitiesQueryHandler<TQuery, TResult>
{
    public Task<IReadOnlyList<TResult>> ExecuteAsync(TQuery query)
    {
        return this.HandleAsync(query);
    }

    protected abstract Task<IReadOnlyList<TResult>> HandleAsync(TQuery query);
}

/// <summary>
/// Base of the entity query handlers that return entities of any type.
/// </summary>
public abstract class EntitiesQueryHandler<TQuery> : EntitiesQueryHandler<TQuery, IEntityBase>
{
}
