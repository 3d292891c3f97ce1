/*
 * Reads EntityBase documents through a Marten query session that the repository owns and disposes
 * once. GetEntitiesByCriteria turns type and property criteria into a raw SQL where clause with
 * positional ? parameters and runs it at once. Without those criteria, it starts from a LINQ query
 * over all entities. Id, reference and conflict filters are then added as Where clauses. Every
 * result is finally limited to the user and configuration version captured in the constructor.
 */
namespace FendaVia.Em2s.Entities;

using JasperFx.Core.Reflection;
using Marten;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using System.Text.RegularExpressions;

internal sealed class EntityDocumentRepository : IEntityDocumentRepository, IDisposable
{
    /// <summary>
    /// Marten document column that each type criterion compares against the requested type's
    /// FullNameInCode.
    /// </summary>
    internal const string DotNetTypeColumn = "mt_dotnet_type";

    /// <summary>
    /// Strips a trailing "Reference" from a property name, so "SiteReference" becomes "Site", to
    /// reach the referenced entity's JSON object.
    /// </summary>
    private static readonly Regex TrimReferenceRegEx = new("Reference$", RegexOptions.Compiled);

    private readonly IQuerySession querySession;
    private readonly IModelMetadata modelMetadata;
    private readonly ConfigurationVersion version;
    private readonly ConfigurationUser configurationUser;

    /// <summary>
    /// Set by Dispose; after that, GetEntitiesByCriteria throws ObjectDisposedException and a
    /// second Dispose does nothing.
    /// </summary>
    private bool disposed;

    public EntityDocumentRepository(IQuerySession querySession, IModelMetadata modelMetadata, IApplicationContext applicationContext, IConfigurationUserIdentityProvider configurationUserIdentityProvider)
    {
        this.querySession = querySession;
        this.modelMetadata = modelMetadata;
        // The version and user are read once here, so this instance keeps filtering by them for
        // its whole life.
        this.version = applicationContext.Version;
        this.configurationUser = configurationUserIdentityProvider.GetUser();
    }

    public void Dispose()
    {
        if (this.disposed)
        {
            return;
        }

        this.querySession.Dispose();
        this.disposed = true;
    }

    public IQueryable<EntityBase> GetEntitiesByCriteria(ObjectCriteria criteria)
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);

        // The ParentCriteria id is passed back through WithParent before the Types and Properties
        // counts below are read.
        if (criteria.ParentCriteria is not null)
        {
            criteria.WithParent(criteria.ParentCriteria.ParentId);
        }

        IQueryable<EntityBase> queryableEntities;
        if (criteria.Types.Count > 0 || criteria.Properties.Count > 0)
        {
            // Both helpers append to this one list while they are enumerated, so the parameters
            // follow the order of the ? placeholders: type names first, then property values.
            var listParameters = new List<object>();
            var whereCriteria = new List<string>();

            void AddWhereCriteria(IEnumerable<string> tokens)
            {
                // Each group is OR-joined inside parentheses, and the groups are AND-joined below.
                // For example, types A and B plus one property give (mt_dotnet_type = ? or
                // mt_dotnet_type = ?) and (data->>'Name' = ?) with parameters [A, B, value].
                whereCriteria.Add($"({string.Join(" or ", tokens)})");
            }

            if (criteria.Types.Count > 0)
            {
                AddWhereCriteria(GetTypeCriteria(modelMetadata, criteria, listParameters));
            }

            if (criteria.Properties.Count > 0)
            {
                AddWhereCriteria(GetPropertyCriteria(criteria, listParameters));
            }

            // The SQL runs now and blocks the caller; AsQueryable wraps the in-memory list, so the
            // later filters on this path run in memory, not in the database.
            queryableEntities = AsyncHelper.RunSynchronously(() => this.querySession.QueryAsync<EntityBase>(string.Join(" and ", whereCriteria) ?? string.Empty, listParameters.ToArray())).AsQueryable();
        }
        else
        {
            // On this path, Marten's LINQ provider translates the Where clauses added below into
            // SQL.
            queryableEntities = this.querySession.Query<EntityBase>().AsQueryable();
        }

        if (criteria.ObjectIds.Count > 0)
        {
            queryableEntities = queryableEntities.Where(e => criteria.ObjectIds.Contains(e.Id));
        }

        if (criteria.ReferenceId is not null)
        {
            // ReferencesIds must contain the id; Value is read only after the null check above.
            queryableEntities = queryableEntities.Where(e => e.ReferencesIds.Contains(criteria.ReferenceId.Value));
        }

        // A null Conflicted means the conflict state is not filtered.
        if (criteria.Conflicted is not null)
        {
            queryableEntities = queryableEntities.Where(e => e.Conflicted == criteria.Conflicted);
        }

        // Applied last on both paths, with the user and version captured in the constructor.
        return queryableEntities.OfUser(this.configurationUser).OfVersion(this.version.Id);
    }

    /// <summary>
    /// A lazy iterator that yields one equality token per requested type and per child type from
    /// the metadata, adding that type's parameter in the same step.
    /// </summary>
    private static IEnumerable<string> GetTypeCriteria(IModelMetadata modelMetadata, ObjectCriteria criteria, List<object> listParameters)
    {
        foreach (var criteriaType in modelMetadata.GetTypesAndTheirChildren(criteria.Types))
        {
            yield return $"{DotNetTypeColumn} = ?";
            listParameters.Add(criteriaType!.FullNameInCode());
        }
    }

    /// <summary>
    /// A lazy iterator; a validation exception here is raised only when the tokens are enumerated,
    /// which happens inside GetEntitiesByCriteria.
    /// </summary>
    private static IEnumerable<string> GetPropertyCriteria(ObjectCriteria criteria, List<object> listParameters)
    {
        foreach (var criteriaProperty in criteria.Properties)
        {
            static string getSqlizedPropertyName(string name)
            {
                // The name is inlined into the SQL text, not passed as a parameter, so single
                // quotes are doubled: a'b becomes a''b.
                return name?.Replace("'", "''");
            }

            switch (criteriaProperty.Operator)
            {
                case ObjectPropertyOperatorCriteria.Equals:
                    {
                        // A null value becomes "is null" and takes no parameter.
                        var isNullEquals = criteriaProperty.Value is null ? " is null" : " = ?";
                        // A reference compares the Value inside the referenced object's Id, so
                        // SiteReference gives data->'Site'->'Id'->>'Value'.
                        string sqlCriteria = criteriaProperty.IsEntityReference ?
                            $"data->'{getSqlizedPropertyName(TrimReferenceRegEx.Replace(criteriaProperty.Name, string.Empty))}'->'Id'->>'Value' {isNullEquals}"
                            : $"data->>'{getSqlizedPropertyName(criteriaProperty.Name)}' {isNullEquals}";

                        yield return sqlCriteria;
                        // A parameter is added only with a "= ?" token, which keeps the
                        // placeholder and parameter counts equal.
                        if (criteriaProperty.Value is not null)
                        {
                            // Values are compared as text, so the ToString form has to match the
                            // stored JSON text exactly; a boolean is stored as true or false.
                            listParameters.Add(criteriaProperty.Value is bool boolean ? (boolean ? "true" : "false") : criteriaProperty.Value.ToString()!);
                        }
                    }
                    break;
                case ObjectPropertyOperatorCriteria.Contains:
                    if (criteriaProperty.IsEntityReference)
                    {
                        throw new InvalidOperationException("You cannot use operator contains with entity reference property");
                    }

                    if (criteriaProperty.Value is null)
                    {
                        throw new InvalidOperationException("You cannot use operator contains with null value");
                    }

                    // ilike is case-insensitive PostgreSQL matching, and the value is wrapped in
                    // %, so "abc" matches any text containing it.
                    yield return $"data->>'{getSqlizedPropertyName(criteriaProperty.Name)}' ilike ?";
                    listParameters.Add($"%{criteriaProperty.Value}%");
                    break;
            }
        }
    }
}
