/*
 * Settings bound from appsettings.json. FromTimeline and IsMakeNewData stay strings and are parsed
 * by the code that uses them, which falls back to a default when they are null.
 */
namespace MigrageAudienceHash
{
    public class ConfigSettings
    {
        public string MongoDbConnectionString { get; set; }
        public string MongoDbName { get; set; }
        public string TimeScaleDbConnectionString { get; set; }
        public string TimeScaleDbSchema { get; set; }
        public string FromTimeline { get; set; }
        public string IsMakeNewData { get; set; }
    }
}
