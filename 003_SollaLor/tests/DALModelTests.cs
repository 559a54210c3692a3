/*
 * Each test works against an EF Core in-memory store named by a GUID that is fresh for every test
 * instance. Tests call DALModel both through an instance built on a context and through the static
 * overloads that take the context. Seeded fills Id 1..5 with Number 10..50 and clears the change
 * tracker. Numbers reads the results through a new context, so assertions see what was saved
 * rather than entities still being tracked.
 */
using Microsoft.EntityFrameworkCore;
using SollaLor.DAL;
using Xunit;

// Plays DALModel's caller: a small DbContext of its own on EF Core's in-memory provider.
public class DALModelTests
{
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
    }

    /// <summary>
    /// Contexts built with the same name share one in-memory store.
    /// </summary>
    class ItemContext(string database) : DbContext
    {
        public DbSet<Item> Items { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseInMemoryDatabase(database);
    }

    readonly string database = Guid.NewGuid().ToString();

    ItemContext Seeded()
    {
        var context = new ItemContext(database);
        context.Items.AddRange(Enumerable.Range(1, 5).Select(i => new Item { Id = i, Name = "n" + i, Number = i * 10 }));
        context.SaveChanges();
        // Clearing the tracker lets later calls attach new Item objects with these ids without
        // clashing with the seeded instances.
        context.ChangeTracker.Clear();
        return context;
    }

    int[] Numbers() => new ItemContext(database).Items.OrderBy(i => i.Id).Select(i => i.Number).ToArray();

    [Fact]
    public void AddsRows()
    {
        using var context = new ItemContext(database);
        var dal = new DALModel(context);
        Assert.True(dal.Add(new Item { Id = 1, Number = 1 }));
        Assert.True(DALModel.Add(context, new Item { Id = 2, Number = 2 }));
        // An empty list gives true through the instance AddRange and false through the static one.
        Assert.True(dal.AddRange(new List<Item>()));
        Assert.False(DALModel.AddRange(context, new List<Item>()));
        Assert.True(dal.AddRange(new List<Item> { new Item { Id = 3, Number = 3 }, new Item { Id = 4, Number = 4 } }));
        Assert.True(DALModel.AddRange(context, new List<Item> { new Item { Id = 5, Number = 5 } }));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Numbers());
    }

    [Fact]
    public void UpdatesRows()
    {
        using var context = Seeded();
        var dal = new DALModel(context);
        Assert.True(dal.Update(new Item { Id = 1, Name = "a", Number = 11 }));
        context.ChangeTracker.Clear();
        Assert.True(DALModel.Update(context, new Item { Id = 2, Name = "b", Number = 21 }));
        Assert.True(dal.Update(new Item { Id = 3, Name = "c", Number = 31 }, i => i.Id == 3));
        Assert.True(DALModel.Update(context, new Item { Id = 4, Name = "d", Number = 41 }, i => i.Id == 4));
        // A null predicate, an id that matches nothing and a null entity each return false, and Id
        // 5 stays at 50.
        Assert.False(dal.Update(new Item { Id = 5 }, null));
        Assert.False(dal.Update(new Item { Id = 9 }, i => i.Id == 9));
        Assert.False(DALModel.Update<Item>(context, null, i => i.Id == 5));
        Assert.Equal(new[] { 11, 21, 31, 41, 50 }, Numbers());
        // UpdateRange runs the action on every match: Number > 40 hits 41 and 50, giving 141 and
        // 150; Id < 3 then sets 11 and 21 to 0.
        Assert.True(dal.UpdateRange<Item>(i => i.Number > 40, i => i.Number += 100));
        Assert.True(DALModel.UpdateRange<Item>(context, i => i.Id < 3, i => i.Number = 0));
        Assert.Equal(new[] { 0, 0, 31, 141, 150 }, Numbers());
    }

    [Fact]
    public void DeletesRows()
    {
        using var context = Seeded();
        var dal = new DALModel(context);
        Assert.True(dal.Delete(new Item { Id = 1 }));
        Assert.True(DALModel.Delete(context, new Item { Id = 2 }));
        // Delete with a predicate removes one match only: of 30, 40 and 50 only Id 3 goes, leaving
        // 40 and 50.
        Assert.True(dal.Delete<Item>(i => i.Number > 20));
        Assert.Equal(new[] { 40, 50 }, Numbers());
        Assert.True(DALModel.Delete<Item>(context, i => i.Id == 4));
        Assert.False(dal.Delete<Item>(i => i.Id == 4));
        Assert.False(DALModel.Delete<Item>(context, i => i.Id == 4));
        // Only Id 5 is left, so Id < 5 matches nothing and gives false.
        Assert.False(dal.DeleteRange<Item>(i => i.Id < 5));
        Assert.True(DALModel.DeleteRange<Item>(context, i => i.Id == 5));
        Assert.Empty(Numbers());
        using var other = Seeded();
        // The same store is seeded again, and DeleteRange removes every match, leaving 10 and 20.
        Assert.True(new DALModel(other).DeleteRange<Item>(i => i.Id > 2));
        Assert.Equal(new[] { 10, 20 }, Numbers());
    }

    [Fact]
    public void ReadsRows()
    {
        using var context = Seeded();
        var dal = new DALModel(context);
        Assert.Equal((5, 2), (dal.Count<Item>(), DALModel.Count<Item>(context, i => i.Number > 30)));
        // Get loads without tracking by default; passing false leaves the entity tracked, so one
        // entry appears.
        Assert.Equal("n3", dal.Get<Item>(i => i.Id == 3).Name);
        Assert.Empty(context.ChangeTracker.Entries());
        Assert.Equal("n4", DALModel.Get<Item>(context, i => i.Id == 4, false).Name);
        Assert.Single(context.ChangeTracker.Entries());
        Assert.Equal((5, 2), (dal.GetAll<Item>().Count, DALModel.GetAll<Item>(context, i => i.Id < 3).Count));
        Assert.True(dal.Any<Item>(i => i.Name == "n5") && DALModel.Any<Item>(context));
        Assert.False(dal.Any<Item>(i => i.Id == 9));
        // A null predicate ranges over all rows, giving max 50 and min 10; Id < 3 gives max 20 and
        // Id > 2 gives min 30.
        Assert.Equal((50, 20), (dal.GetMax<Item, int>(null, i => i.Number), DALModel.GetMax<Item, int>(context, i => i.Id < 3, i => i.Number)));
        Assert.Equal((10, 30), (dal.GetMin<Item, int>(null, i => i.Number), DALModel.GetMin<Item, int>(context, i => i.Id > 2, i => i.Number)));
    }

    [Fact]
    public void PagesRows()
    {
        using var context = Seeded();
        var dal = new DALModel(context);
        // Page indexes are zero-based: page 1 of size 2 ordered by Id is 3 and 4, and page 2 is 5.
        Assert.Equal(new[] { 3, 4 }, dal.Paging<Item, int>(null, 1, 2, i => i.Id).Select(i => i.Id));
        Assert.Equal(new[] { 5 }, DALModel.Paging<Item, int>(context, null, 2, 2, i => i.Id).Select(i => i.Id));
        // total counts the filtered rows before paging: Id > 1 gives 4 rows, whose page 1 is 4 and
        // 5.
        Assert.Equal(new[] { 4, 5 }, dal.Paging<Item, int>(i => i.Id > 1, 1, 2, i => i.Id, out var total).Select(i => i.Id));
        Assert.Equal(4, total);
        Assert.Equal(new[] { 2 }, DALModel.Paging<Item, int>(context, i => i.Id < 3, 1, 1, i => i.Id, out total).Select(i => i.Id));
        Assert.Equal(2, total);
        // PagingDesc orders 5, 4, 3, 2, 1, so page 1 of size 2 is 3 and 2.
        Assert.Equal(new[] { 3, 2 }, dal.PagingDesc<Item, int>(null, 1, 2, i => i.Id, out total).Select(i => i.Id));
        Assert.Equal(5, total);
        Assert.Equal(new[] { 1 }, DALModel.PagingDesc<Item, int>(context, i => i.Id < 4, 2, 1, i => i.Id, out total).Select(i => i.Id));
        Assert.Equal(3, total);
    }
}
