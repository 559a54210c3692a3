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

    static int Hash(long placeId, string pageCode, string audience = null) =>
        Common.GetHash($"placeId={placeId};campaignId={placeId + 1};pageCode={pageCode}" + (audience == null ? "" : $";audience={audience}"));

    string Run(params string[] args)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "appsettings.json"),
            $$"""{ "MongoDbConnectionString": "mongodb://127.0.0.1:27017", "MongoDbName": "{{database}}", "TimeScaleDbConnectionString": "{{Postgres}}" }""");
        Directory.SetCurrentDirectory(folder);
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
    public void MigrateWithLookupInsertsOneDocumentPerAudienceOfTheDay()
    {
        Assert.Contains("--> 2 records", Run("30", "false"));

        var stored = Collection.Find(_ => true).ToList();
        Assert.Equal(new[] { Hash(1, "home", "a"), Hash(1, "home", "b"), Hash(3, "news", "c") }, stored.Select(d => d.audienceHash));
        Assert.All(stored, d => Assert.Equal(30, d.timeline));
        Assert.Equal(new[] { "a", "b" }, stored[0].audiencies);
        Assert.DoesNotContain(stored, d => d.placeId == 5);
    }

    [Fact]
    public void LookupReplacesOrUpsertsOnOneMatchAndSkipsSeveral()
    {
        var replaced = new AudienceObject { placeId = 1, campaignId = 2, pageCode = "old", timeline = 7, audienceHash = Hash(1, "home", "a") };
        Collection.InsertMany(new[]
        {
            new AudienceObject { audienceHash = Hash(1, "home"), timeline = 30 },
            new AudienceObject { audienceHash = Hash(3, "news"), timeline = 30 },
            replaced
        });

        Run("30", "false");

        var stored = Collection.Find(_ => true).ToList();
        Assert.Equal(4, stored.Count);
        var replacement = Assert.Single(stored, d => d._id == replaced._id);
        Assert.Equal(("home", 30), (replacement.pageCode, replacement.timeline));
        Assert.Single(stored, d => d.audienceHash == Hash(3, "news", "c") && d.timeline == 30);

        database += "several";
        Collection.InsertMany(new[]
        {
            new AudienceObject { audienceHash = Hash(1, "home"), timeline = 30 },
            new AudienceObject { audienceHash = Hash(1, "home"), timeline = 30 }
        });

        Assert.Contains("AnalyticView: 1 - 2 - home had errors....", Run("30", "false"));
        var afterSeveral = Collection.Find(_ => true).ToList();
        Assert.Equal(3, afterSeveral.Count);
        Assert.DoesNotContain(afterSeveral, d => d.placeId == 1);
    }

    [Fact]
    public void MakeNewDataInsertsWithoutLookup()
    {
        Run("30", "true");
        Run("30", "true");
        Assert.Equal(6, Collection.Find(_ => true).ToList().Count);
    }
}
