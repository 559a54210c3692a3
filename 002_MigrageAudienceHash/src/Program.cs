/*
 * Copies audience rows from a TimeScale function into MongoDB. Main binds appsettings.json into
 * the static config first, because both services read it. It then pages through one day's rows
 * until a page comes back empty. GenerateAudienceObject expands each row into one document per
 * audience. Unless the second argument is true, a lookup on the first document's hash and timeline
 * decides whether to insert all the documents, replace one, or skip the row.
 */
using Microsoft.Extensions.Configuration;
using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using MigrageAudienceHash.Service;
using MigrageAudienceHash.DB.postgres;

class Program
{
    static async Task Main(string[] args)
    {
        IConfiguration configuration = new ConfigurationBuilder()
            .SetBasePath(Environment.CurrentDirectory)
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .Build();

        config = configuration.Get<ConfigSettings>();

        // The first argument sets the stored timeline: "5" gives 5, and a missing or non-numeric
        // value gives 0.
        int timeline = args.Length > 0 && int.TryParse(args[0], out var fromTimeline) ? fromTimeline : 0;
        // New-data mode needs a second argument that parses as true; "false", "yes" or no argument
        // leave it off.
        bool isMakeNewData = args.Length > 1 && bool.TryParse(args[1], out var makeNewData) && makeNewData;

        var audienceObjectService = new AudienceObjectService();
        var analyticViewService = new AnalyticViewService();

        // Only the day matters, because GetData truncates this value to midnight.
        DateTime date = new DateTime(2022, 9, 7, 8, 36, 00);
        int pageSize = 10000;
        // Page i is passed straight through as pageIndex, and the loop ends on the first empty
        // page.
        for (int i = 0; true; i++)
        {
            var analyticViews = await analyticViewService.GetData(date, i, pageSize);
            if (!analyticViews.Any())
                break;
            Console.WriteLine($"--> {analyticViews.Count} records");
            foreach (var analyticView in analyticViews)
            {
                // The lookup hash is the one GenerateAudienceObject gives the row's first object, so
                // a second run finds what the first one stored.
                var audienceObjects = GenerateAudienceObject(analyticView, timeline);
                var audienceHash = audienceObjects.First().audienceHash;
                if (!isMakeNewData)
                {
                    //if quey find that no records - will create new record, if find record numbers = 1 == will update, else will return error and write into console...
                    var finedRecords = await audienceObjectService.GetAudienceObjectByCondition(c =>
                                        c.audienceHash == audienceHash && c.timeline == timeline);
                    switch (finedRecords.Count())
                    {
                        case 0:
                            await audienceObjectService.InsertManyAsync(audienceObjects);
                            break;
                        // Replaces only the first document; when the row has several audiences,
                        // this branch does not write the others.
                        case 1:
                            await audienceObjectService.UpdateOrInsertOneAsync(audienceObjects.First());
                            break;
                        // Here continue moves on to the next row of the foreach, not out of the
                        // switch.
                        default:
                            Console.WriteLine($"AnalyticView: {analyticView.placeId} - {analyticView.campaignId} - {analyticView.pageCode} had errors....");
                            continue;
                    }
                }
                else
                {
                    // Inserts without a lookup, so a rerun with the same timeline stores the row's
                    // documents again.
                    await audienceObjectService.InsertManyAsync(audienceObjects);
                }
            }
        }
    }

    /// <summary>
    /// Set once in Main; MongoContext and AnalyticViewService read it on every call.
    /// </summary>
    public static ConfigSettings config;

    /// <summary>
    /// generate mongoObject from analyticViews
    /// </summary>
    private static List<AudienceObject> GenerateAudienceObject(AnalyticView analyticView, int timeline)
    {
        // Always returns at least one object, because a null list gives one and Split always
        // yields at least one part, so First in Main never throws.
        var result = new List<AudienceObject>();
        //if audiencies is null
        if (analyticView.audiencies is null)
        {
            // For a null list, the hash covers only placeId, campaignId and pageCode, and
            // audiencies stays null.
            result.Add(new AudienceObject()
            {
                audienceHash = Common.GetHash($"placeId={analyticView.placeId};" +
                                            $"campaignId={analyticView.campaignId};" +
                                            $"pageCode={analyticView.pageCode}"),
                placeId = analyticView.placeId,
                campaignId = analyticView.campaignId,
                timeline = timeline,
                pageCode = analyticView.pageCode,
                audiencies = analyticView.audiencies != null ? analyticView.audiencies.Split(",").ToList() : null,
            });
        }
        else
            foreach (var audience in analyticView.audiencies.Split(","))
            {
                // Makes one object per part: "a,b" gives two objects whose hashes end in
                // audience=a and audience=b, and each stores the full list [a, b].
                result.Add(new AudienceObject()
                {
                    audienceHash = Common.GetHash($"placeId={analyticView.placeId};" +
                                                $"campaignId={analyticView.campaignId};" +
                                                $"pageCode={analyticView.pageCode};" +
                                                $"audience={audience}"),
                    placeId = analyticView.placeId,
                    campaignId = analyticView.campaignId,
                    timeline = timeline,
                    pageCode = analyticView.pageCode,
                    audiencies = analyticView.audiencies != null ? analyticView.audiencies.Split(",").ToList() : null,
                });
            }
        return result;
    }
}
