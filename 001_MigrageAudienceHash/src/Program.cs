/*
 * Copies audience rows from a TimeScale view into MongoDB. Main binds appsettings.json into the
 * static config, which both services read through Program. MigrateData then pages through the rows
 * of a look-back window ending at the next midnight after the current UTC time. It maps each row
 * to an AudienceObject with a split audience list and a GetHash value, and upserts them one at a
 * time only when IsMakeNewData is true.
 */
using Microsoft.Extensions.Configuration;
using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using MigrageAudienceHash.DB.postgres;
using MigrageAudienceHash.Service;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

internal class Program
{
    static async Task Main(string[] args)
    {
        IConfiguration configuration = new ConfigurationBuilder()
            .SetBasePath(Environment.CurrentDirectory)
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .Build();

        config = configuration.Get<ConfigSettings>();

        AnalyticViewService analyticViewService = new AnalyticViewService();

        AudienceObjectService audienceObjectService = new AudienceObjectService();

        // Defaults to 30, the same default GetData uses for its look-back window, so the stored
        // timeline matches the number of days queried.
        int timeline = int.Parse(config.FromTimeline ?? "30");
        int pageSize = 1000;
        DateTime date = DateTime.UtcNow;

        // bool.Parse accepts only true or false in any letter case and throws on anything else;
        // when the value is false, pages are still read and counted but nothing is written.
        var isMakeNewData = bool.Parse(config.IsMakeNewData ?? "false");

        await MigrateData(date, analyticViewService, isMakeNewData, audienceObjectService);

        async Task MigrateData(DateTime date, AnalyticViewService analyticViewService, bool isMakeNewData, AudienceObjectService audienceObjectService)
        {
            int pageIndex = 0;
            int total = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();

            // lay data tu table view audiencies
            List<AnalyticView> analyticViews = await analyticViewService.GetData(date, pageIndex, pageSize);

            // Paging stops at the first page that reads no rows; a page of rows that all fail to
            // convert does not stop the loop.
            while (analyticViewService.RowCount > 0)
            {
                List<AudienceObject> audienceObjects = new List<AudienceObject>();

                foreach (var analyticView in analyticViews)
                {
                    // Null or whitespace audiencies hash to 0, and the empty string then splits
                    // into a list holding one empty string.
                    int audienceHash = Common.GetHash(analyticView.audiencies);
                    audienceObjects.Add(new AudienceObject()
                    {
                        placeId = analyticView.placeId,
                        campaignId = analyticView.campaignId,
                        timeline = timeline,
                        pageCode = analyticView.pageCode,
                        audiencies = (analyticView.audiencies ?? string.Empty).Split('|').ToList(),
                        audienceHash = audienceHash
                    });
                }

                if (isMakeNewData)
                {
                    foreach (var audienceObject in audienceObjects)
                    {
                        await audienceObjectService.UpdateOrInsertOneAsync(audienceObject);
                    }
                }

                // Adds only the rows that converted; rows skipped inside GetData are not counted.
                total += analyticViews.Count;
                Debug.WriteLine($"Page {pageIndex}: {total} records, {stopwatch.ElapsedMilliseconds} ms");

                pageIndex++;
                // The offset grows by pageSize on each pass, so page 2 reads rows 2000 to 2999.
                analyticViews = await analyticViewService.GetData(date, pageIndex, pageSize);
            }

            stopwatch.Stop();
        }
    }

    public static ConfigSettings config;

    /// <summary>
    /// Each read builds a new client, and mongoDatabase and mongodbContext both go through this
    /// property, so every collection access creates one.
    /// </summary>
    public static MongoClient mongoClient
    {
        get
        {
            return new MongoClient(Program.config.MongoDbConnectionString);
        }
    }

    public static IMongoDatabase mongoDatabase
    {
        get
        {
            return mongoClient.GetDatabase(Program.config.MongoDbName);
        }
    }

    public static MongoContext mongodbContext
    {
        get
        {
            return new MongoContext();
        }
    }
}
