/*
 * Document in the AudienceObject collection, one for each place, campaign and page code, holding
 * the split audience list, its GetHash value and the look-back days.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace MigrageAudienceHash.DB.mongo
{
    public class AudienceObject
    {
        [BsonId]
        public ObjectId _id { get; set; }
        public long placeId { get; set; }
        public long campaignId { get; set; }
        public int timeline { get; set; }
        public string pageCode { get; set; }
        public List<string> audiencies { get; set; }
        public int audienceHash { get; set; }
    }
}
