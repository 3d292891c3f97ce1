/*
 * Tests the entity-comment repository against the shared backend database. Every comment is built
 * with times given as hour offsets from one fixed UTC day, so assertions can compare exact values.
 * Reads go through an EntityCommentCriteria built from a hierarchy node. The three tests cover
 * create, read, update and delete, time-window overlap with open and exclusive bounds, and
 * sorting, id filtering and the results for absent or empty ids.
 */
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s;
using Lordetro.Em2s.Application.EntityComment;
using Lordetro.Em2s.Domain.Core.Foundation;
using Comment = Lordetro.Em2s.Domain.Core.Foundation.EntityComment;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class EntityCommentTests(BackendFixture fixture) : ScopedTests(fixture)
{
    /// <summary>
    /// Base instant for every time in the file; it is UTC so the tests can check that values come
    /// back with Kind still Utc.
    /// </summary>
    private static readonly DateTime Day = new(2020, 3, 1, 0, 0, 0, DateTimeKind.Utc);

    private IEntityCommentRepository New() => this.New<IEntityCommentRepository>();

    /// <summary>
    /// A null offset stays null and stands for an open bound; otherwise for example H(10.5) is Day
    /// at 10:30 UTC.
    /// </summary>
    private static DateTime? H(double? hours) => hours.HasValue ? Day.AddHours(hours.Value) : null;

    /// <summary>
    /// Category, content and authors are fixed, and created defaults to 0, so CreatedDate is Day
    /// unless a sorting test spreads it out.
    /// </summary>
    private Task<Comment> CreateAsync(Guid node, string title, double? start, double? end, double created = 0) =>
        New().CreateAsync(new Comment
        {
            Id = Guid.NewGuid(), EntityId = node, Title = title, Category = "c", Content = "text", StartTime = H(start), EndTime = H(end),
            CreatedBy = "ann", CreatedDate = Day.AddHours(created), LastAuthor = "ann",
        });

    /// <summary>
    /// Queries a single node with no children and returns titles in the repository's order, so
    /// tests that ignore order call Order(). StarTime is the criteria property's own spelling.
    /// </summary>
    private async Task<string[]> TitlesAsync(Guid node, double? from = null, double? to = null, EntityCommentSortCriteria? sort = null, Guid[]? ids = null) =>
        [.. (await New().GetCommentsAsync(new EntityCommentCriteria { HierarchyNode = new() { Id = node }, StarTime = H(from), EndTime = H(to), SortCriteria = sort, CommentsIds = ids })).Select(c => c.Title)];

    [Fact]
    public async Task Comments_create_get_query_update_delete_and_delete_many()
    {
        Guid root = Guid.NewGuid(), child = Guid.NewGuid();
        var c1 = await CreateAsync(root, "on root", 2, 4);
        var c2 = await CreateAsync(child, "on child", 1, null);
        // Sits on an unrelated node, so it must be left out of the tree query and is later removed
        // by DeleteManyAsync.
        var c3 = await CreateAsync(Guid.NewGuid(), "elsewhere", 1, 2);

        var read = await New().GetCommentAsync(c1.Id);
        // Kind is compared explicitly because DateTime equality ignores Kind, and a value read
        // back as Local or Unspecified would otherwise still pass.
        Assert.Equal((H(2), DateTimeKind.Utc, Day, DateTimeKind.Utc), (read!.StartTime, read.StartTime!.Value.Kind, read.CreatedDate, read.CreatedDate.Kind));
        var tree = new HierarchyNode { Id = root, Children = [new HierarchyNode { Id = child }] };
        // The tree query returns comments on both the root and its child but not c3; child (start
        // hour 1) comes before root (start hour 2) under the default order.
        Assert.Equal(["on child", "on root"], (await New().GetCommentsAsync(new EntityCommentCriteria { HierarchyNode = tree })).Select(c => c.Title));

        var updated = await New().UpdateAsync(c2 with { Title = "edited", LastAuthor = "bob", CreatedBy = "ignored", ModifiedAt = H(5) });
        read = await New().GetCommentAsync(c2.Id);
        Assert.Equal(("edited", "bob", "ann", H(5)), (read!.Title, read.LastAuthor, read.CreatedBy, read.ModifiedAt));
        Assert.Equal("edited", updated!.Title);

        await New().DeleteAsync(c1.Id);
        Assert.Null(await New().GetCommentAsync(c1.Id));
        // The id list holds c2 twice and is expected to succeed, deleting both distinct comments.
        await New().DeleteManyAsync([c2.Id, c3.Id, c2.Id], default);
        Assert.Null(await New().GetCommentAsync(c2.Id));
        Assert.Null(await New().GetCommentAsync(c3.Id));
    }

    [Fact]
    public async Task Comments_match_the_time_window_with_open_ends_and_exclusive_bounds()
    {
        var node = Guid.NewGuid();
        await CreateAsync(node, "ends at window start", 10, 11);
        await CreateAsync(node, "starts at window end", 12, 13);
        await CreateAsync(node, "unbounded", null, null);
        await CreateAsync(node, "inside", 10.5, 11.5);
        await CreateAsync(node, "open end", 9, null);
        await CreateAsync(node, "open start before", null, 10);

        // Window 11–12 with exclusive bounds: "ends at window start" (10–11) and "starts at window
        // end" (12–13) only touch it and are dropped. "open start before" ends at 10 and is also
        // dropped.
        Assert.Equal(["inside", "open end", "unbounded"], (await TitlesAsync(node, 11, 12)).Order());
        Assert.Equal(["open end", "starts at window end", "unbounded"], (await TitlesAsync(node, 12.5, null)).Order());
        // With only an end of 10.5, "inside" starts exactly at 10.5 and is excluded. "ends at
        // window start" starts at 10 and is kept.
        Assert.Equal(["ends at window start", "open end", "open start before", "unbounded"], (await TitlesAsync(node, null, 10.5)).Order());
    }

    [Fact]
    public async Task Comments_sort_by_the_chosen_field_filter_by_ids_and_report_absent_ids()
    {
        var node = Guid.NewGuid();
        // Created offsets run 3, 1, 2 against insertion order b, c, a, so the creation-date sort
        // is distinct from both insertion and title order.
        var b = await CreateAsync(node, "b", 10, 12, created: 3);
        var c = await CreateAsync(node, "c", 10, 11, created: 1);
        var a = await CreateAsync(node, "a", 9, 13, created: 2);

        // With no sort criteria the result is a, c, b. That matches start time ascending (9, 10,
        // 10), with c (ending at 11) before b (ending at 12).
        Assert.Equal(["a", "c", "b"], await TitlesAsync(node));
        // A false flag sorts Title descending, and the true flag on the next line sorts creation
        // date ascending (c at 1, a at 2, b at 3).
        Assert.Equal(["c", "b", "a"], await TitlesAsync(node, sort: new(EntityCommentSortField.Title, false)));
        Assert.Equal(["c", "a", "b"], await TitlesAsync(node, sort: new(EntityCommentSortField.CreationDate, true)));
        Assert.Equal(["b", "a"], await TitlesAsync(node, sort: new(EntityCommentSortField.Title, false), ids: [a.Id, b.Id]));

        Assert.Null(await New().GetCommentAsync(Guid.NewGuid()));
        Assert.Null(await New().UpdateAsync(c with { Id = Guid.NewGuid() }));
        await New().DeleteAsync(Guid.NewGuid());
        await Assert.ThrowsAsync<ArgumentException>(() => New().GetCommentAsync(Guid.Empty));
        // The unknown-id update and delete above left the three stored comments untouched.
        Assert.Equal(3, (await TitlesAsync(node)).Length);
    }
}
