/*
 * One row read from the TimeScale function; audiencies holds a comma-separated list or null.
 */
namespace MigrageAudienceHash.DB.postgres
{
    public class AnalyticView
    {
        public long placeId { get; set; }
        public long campaignId { get; set; }
        public string pageCode { get; set; }
        public string audiencies { get; set; }
    }
}
