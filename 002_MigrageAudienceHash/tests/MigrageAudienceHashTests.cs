/*
 * The constructor resets audience_timebucket to three rows, two on 2022-09-07 and one on
 * 2022-09-08. Each test instance gets its own database name, since xUnit makes a new instance per
 * test. Run writes a config without timeline settings, passes the timeline and isMakeNewData as
 * Main's args and returns what Main printed. Hash rebuilds the key string each stored document is
 * hashed from, so tests can predict audienceHash values. Collection reads the database field on
 * every access, so changing that field points later reads and runs at another database.
 */
using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using Npgsql;
using Xunit;

// Runs program 002 as a user does: its Main with the args "timeline isMakeNewData" and an
// appsettings.json in the working directory, against PostgreSQL and the MongoDB stand-in.
public class MigrageAudienceHashTests
{
    const string Postgres = "Host=127.0.0.1;Port=5432;Database=analytics;Username=migration;Password=migration";

    string database = "t002" + Guid.NewGuid().ToString("N");

    public MigrageAudienceHashTests()
    {
        using var connection = new NpgsqlConnection(Postgres);
        connection.Open();
        new NpgsqlCommand("TRUNCATE public.audience_timebucket; INSERT INTO public.audience_timebucket VALUES " +
            "('2022-09-07 10:00', 1, 2, 'home', 'a,b'), ('2022-09-07 11:00', 3, 4, 'news', 'c'), " +
            "('2022-09-08 10:00', 5, 6, 'next', 'd')", connection).ExecuteNonQuery();
    }

    IMongoCollection<AudienceObject> Collection =>
        new MongoClient("mongodb://127.0.0.1:27017").GetDatabase(database).GetCollection<AudienceObject>("audience_object");

    /// <summary>
    /// For example, Hash(1, "home", "a") hashes "placeId=1;campaignId=2;pageCode=home;audience=a";
    /// with no audience the ";audience=" part is left off.
    /// </summary>
    static int Hash(long placeId, string pageCode, string audience = null) =>
        Common.GetHash($"placeId={placeId};campaignId={placeId + 1};pageCode={pageCode}" + (audience == null ? "" : $";audience={audience}"));

    string Run(params string[] args)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "appsettings.json"),
            $$"""{ "MongoDbConnectionString": "mongodb://127.0.0.1:27017", "MongoDbName": "{{database}}", "TimeScaleDbConnectionString": "{{Postgres}}" }""");
        Directory.SetCurrentDirectory(folder);
        // Console output is captured so tests can assert on the program's messages; the finally
        // restores the real writer even if Main throws.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            typeof(Common).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void MigrateWithLookupInsertsOneDocumentPerAudienceOfTheDayOnce()
    {
        using (var connection = new NpgsqlConnection(Postgres))
        {
            connection.Open();
            new NpgsqlCommand("INSERT INTO public.audience_timebucket VALUES ('2022-09-07 12:00', 7, 8, 'none', NULL)", connection).ExecuteNonQuery();
        }
        // The three rows of 2022-09-07 are counted; the row of 2022-09-08 (placeId 5) is never
        // stored.
        Assert.Contains("--> 3 records", Run("30", "false"));
        // A second run must not add documents, since the lookup finds the ones already stored.
        Run("30", "false");

        var stored = Collection.Find(_ => true).ToList();
        // 'a,b' becomes one document per audience, while a NULL audience string gives one document
        // hashed without an audience part. Each document keeps the row's full audience list, as
        // stored[0] shows.
        Assert.Equal(new[] { Hash(1, "home", "a"), Hash(1, "home", "b"), Hash(3, "news", "c"), Hash(7, "none") }, stored.Select(d => d.audienceHash));
        Assert.All(stored, d => Assert.Equal(30, d.timeline));
        Assert.Equal(new[] { "a", "b" }, stored[0].audiencies);
        Assert.Null(stored[3].audiencies);
        Assert.DoesNotContain(stored, d => d.placeId == 5);
    }

    [Fact]
    public void LookupReplacesOnOneMatchOfTheTimelineAndSkipsSeveral()
    {
        // Both seed documents share the hash of the home/a document. Only the one with timeline 30
        // matches and is replaced under its own _id, while the timeline 7 one is left alone.
        var otherTimeline = new AudienceObject { pageCode = "other", timeline = 7, audienceHash = Hash(1, "home", "a") };
        var replaced = new AudienceObject { pageCode = "old", timeline = 30, audienceHash = Hash(1, "home", "a") };
        Collection.InsertMany(new[] { otherTimeline, replaced });

        Run("30", "false");

        var stored = Collection.Find(_ => true).ToList();
        Assert.Equal(3, stored.Count);
        Assert.Equal("other", Assert.Single(stored, d => d._id == otherTimeline._id).pageCode);
        var replacement = Assert.Single(stored, d => d._id == replaced._id);
        Assert.Equal((1L, "home", 30), (replacement.placeId, replacement.pageCode, replacement.timeline));
        Assert.Single(stored, d => d.audienceHash == Hash(3, "news", "c") && d.timeline == 30);

        // Moves to an empty database, where two documents both match the home/a hash and timeline
        // 30.
        database += "several";
        Collection.InsertMany(new[]
        {
            new AudienceObject { audienceHash = Hash(1, "home", "a"), timeline = 30 },
            new AudienceObject { audienceHash = Hash(1, "home", "a"), timeline = 30 }
        });

        // With more than one match the program reports the row and stores nothing for placeId 1.
        Assert.Contains("AnalyticView: 1 - 2 - home had errors....", Run("30", "false"));
        var afterSeveral = Collection.Find(_ => true).ToList();
        Assert.Equal(3, afterSeveral.Count);
        Assert.DoesNotContain(afterSeveral, d => d.placeId == 1);
    }

    [Fact]
    public void MakeNewDataInsertsWithoutLookup()
    {
        // With isMakeNewData true nothing is looked up, so two runs insert the three documents of
        // the day twice.
        Run("30", "true");
        Run("30", "true");
        Assert.Equal(6, Collection.Find(_ => true).ToList().Count);
    }
}
