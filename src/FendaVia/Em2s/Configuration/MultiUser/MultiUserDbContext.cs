/*
 * Runs raw SQL against the per-user object tables and returns object ids for one user. Both query
 * methods read rows into the keyless GuidReturn entity set up in OnModelCreating, take its Value
 * column and build an array. If the query throws an InvalidOperationException whose message
 * mentions FromSqlQueryRootExpression, the method returns an empty result instead.
 */
using Microsoft.EntityFrameworkCore;

namespace FendaVia.Em2s.Configuration.MultiUser;

internal class MultiUserDbContext : DbContext
{
    public MultiUserDbContext(DbContextOptions<MultiUserDbContext> options)
        : base(options)
    {
    }

    public IEnumerable<Guid> GetIdsOfObjectsRemovedByUser(string userId)
    {
        try
        {
            // FromSqlRaw binds userId as a parameter in place of {0}, so the value is never
            // spliced into the SQL text. The column is aliased Value to match GuidReturn.Value.
            string sql = @"SELECT OB.ID Value
			FROM UserObject OB
			WHERE EndConfigurationVersionId IS NOT NULL AND UserId = {0}";

            return Set<GuidReturn>()
                .FromSqlRaw(sql, userId)
                .AsNoTracking()
                .AsEnumerable()
                .Select(r => r.Value)
                .ToArray();
        }
        catch (InvalidOperationException exception) when (exception.Message.Contains("FromSqlQueryRootExpression"))
        {
            return Array.Empty<Guid>();
        }
    }

	public IEnumerable<Guid> GetIdsOfObjectsModifiedByUser(string userId)
	{
        try
        {
            // Non-root objects are mapped to their roots. For example, a modified object A whose
            // RootId is R gives the anchor row (A, R), which the final filter drops, and the climb
            // row (R, NULL), which it keeps, so R is returned. Objects that are their own root are
            // returned as they are.
            string sql = @"WITH MODIFIED_OBJECT_IDS
AS
(
    -- Modified objects
	SELECT Id, RootId
	FROM UserObject OB
	WHERE OB.UserId= {0}
	UNION
	-- Modified properties
	SELECT ObjectId, OB.RootId
	FROM UserObjectProperty OP
	JOIN FilteredObject({0}) OB ON OP.UserId= {0} AND OP.ObjectId = OB.Id
),
ALL_OBJECT_IDS
AS
(
    SELECT Id, RootId
	FROM MODIFIED_OBJECT_IDS
	UNION ALL
	-- Climb hierarchy
	SELECT OBJ.RootId, NULL
	FROM ALL_OBJECT_IDS CTE
	JOIN MODIFIED_OBJECT_IDS OBJ ON CTE.Id = OBJ.Id AND OBJ.Id <> OBJ.RootId
)
SELECT DISTINCT Id
FROM ALL_OBJECT_IDS
WHERE RootId IS NULL OR Id = RootId";

		    return Set<GuidReturn>()
			    .FromSqlRaw(sql, userId)
			    .AsEnumerable()
			    .Select(r => r.Value)
			    .ToArray();
        }
        catch (InvalidOperationException exception) when (exception.Message.Contains("FromSqlQueryRootExpression"))
        {
            return Array.Empty<Guid>();
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Raw query rows have no primary key, so GuidReturn must be keyless for EF to map them.
        modelBuilder.Entity<GuidReturn>().HasNoKey();
        
        base.OnModelCreating(modelBuilder);
    }
}

public class GuidReturn
{
	public Guid Value { get; set; }
}
