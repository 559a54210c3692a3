/*
 * Row read from TimeScale; audiencies holds the raw '|'-separated audience string.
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
