/*
 * Each test empties the PostgreSQL table, seeds rows through AddRow, then runs the program through
 * Run. Run writes a fresh appsettings.json, points the working directory at it, invokes Main and
 * reads back every document in the AudienceObject collection. Each test uses a database name with
 * a new GUID, so it starts from an empty collection. The rerun at the end of the first test reuses
 * its name to see an existing document replaced. GetHash is also checked directly for its range
 * and its zero case.
 */
using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using Npgsql;
using Xunit;

// Runs program 001 as a user does: its Main, with an appsettings.json in the working directory,
// against PostgreSQL and the MongoDB stand-in that .ci/test starts.
public class MigrageAudienceHashTests
{
    const string Postgres = "Host=127.0.0.1;Port=5432;Database=analytics;Username=migration;Password=migration";

    /// <summary>
    /// Opens its own connection per call and binds the values in order to $1, $2 and so on. A null
    /// value becomes DBNull.Value, the ADO.NET way of sending SQL NULL.
    /// </summary>
    static void Sql(string sql, params object[] values)
    {
        using var connection = new NpgsqlConnection(Postgres);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var value in values)
            command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Columns go in table order: a time daysAgo days before now, placeId, a campaign id of placeId
    /// + 1, the page code and the raw audience string, which may be null. With FromTimeline 30, a
    /// row at 1 day is inside the window and one at 40 days is outside it.
    /// </summary>
    static void AddRow(int daysAgo, long placeId, string pageCode, string audiencies) =>
        Sql("INSERT INTO public.audience_view VALUES ($1, $2, $3, $4, $5)",
            DateTime.SpecifyKind(DateTime.UtcNow.AddDays(-daysAgo), DateTimeKind.Unspecified), placeId, placeId + 1, pageCode, audiencies);

    /// <summary>
    /// isMakeNewData goes into the config as the string "true" or "false"; with "false" the program
    /// writes nothing, as DryRunWritesNothing shows.
    /// </summary>
    static List<AudienceObject> Run(string database, string isMakeNewData)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "appsettings.json"), $$"""
            { "MongoDbConnectionString": "mongodb://127.0.0.1:27017", "MongoDbName": "{{database}}",
              "TimeScaleDbConnectionString": "{{Postgres}}", "TimeScaleDbSchema": "public.audience_view",
              "FromTimeline": "30", "IsMakeNewData": "{{isMakeNewData}}" }
            """);
        Directory.SetCurrentDirectory(folder);
        // Main is static, so the target is null, and it gets an empty args array.
        typeof(Common).Assembly.EntryPoint.Invoke(null, new object[] { Array.Empty<string>() });
        return new MongoClient("mongodb://127.0.0.1:27017").GetDatabase(database)
            .GetCollection<AudienceObject>("AudienceObject").Find(_ => true).ToList();
    }

    [Fact]
    public void MigrateUpsertsOneDocumentPerRowInTheWindow()
    {
        var database = "t001" + Guid.NewGuid().ToString("N");
        Sql("TRUNCATE public.audience_view");
        AddRow(1, 10, "home", "a|b|c");
        AddRow(40, 20, "old", "x");
        // A null audience string must still yield a document, with hash 0 and a single empty
        // audience.
        AddRow(2, 30, "empty", null);

        var documents = Run(database, "true");
        Assert.Equal(2, documents.Count);
        var stored = Assert.Single(documents, d => d.placeId == 10);
        // campaignId 11 is placeId 10 + 1, and timeline 30 comes from FromTimeline.
        Assert.Equal((10L, 11L, "home", 30), (stored.placeId, stored.campaignId, stored.pageCode, stored.timeline));
        Assert.Equal(new[] { "a", "b", "c" }, stored.audiencies);
        Assert.Equal(Common.GetHash("a|b|c"), stored.audienceHash);
        var empty = Assert.Single(documents, d => d.placeId == 30);
        Assert.Equal(("empty", 0), (empty.pageCode, empty.audienceHash));
        Assert.Equal(new[] { "" }, empty.audiencies);

        // Rerunning on the same database after changing the row must replace the stored document
        // under the same _id, not add a second one.
        Sql("UPDATE public.audience_view SET audiencies = 'd' WHERE place_id = 10");
        var replaced = Assert.Single(Run(database, "true"), d => d.placeId == 10);
        Assert.Equal(stored._id, replaced._id);
        Assert.Equal(new[] { "d" }, replaced.audiencies);
        Assert.Equal(Common.GetHash("d"), replaced.audienceHash);
    }

    [Fact]
    public void MigrateReadsOnPastAPageOfRowsThatFailToConvert()
    {
        Sql("TRUNCATE public.audience_view");
        // A thousand rows with NULL place and campaign ids; the one good row added after them must
        // still arrive.
        Sql("INSERT INTO public.audience_view SELECT now() - interval '3 days', NULL, NULL, 'bad', 'x' FROM generate_series(1, 1000)");
        AddRow(1, 10, "home", "a");
        Assert.Equal(10L, Assert.Single(Run("t001" + Guid.NewGuid().ToString("N"), "true")).placeId);
    }

    [Fact]
    public void DryRunWritesNothing()
    {
        Sql("TRUNCATE public.audience_view");
        AddRow(1, 10, "home", "a|b");
        Assert.Empty(Run("t001" + Guid.NewGuid().ToString("N"), "false"));
    }

    [Fact]
    public void GetHashIsZeroForBlankOrderSensitiveAndBelow1024()
    {
        Assert.Equal(0, Common.GetHash(null));
        Assert.Equal(0, Common.GetHash(" \t"));
        Assert.NotEqual(Common.GetHash("ab"), Common.GetHash("ba"));
        // Hashes fall in 0..1023 even for a 500-character input.
        Assert.All(new[] { "a", "a|b|c", new string('z', 500) }, s => Assert.InRange(Common.GetHash(s), 0, 1023));
    }
}
