/*
 * Holds settings bound from appsettings.json by property name; every value, even the flag and the
 * timeline, is a string.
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
