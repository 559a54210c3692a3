using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace MigrageAudienceHash.DB.mongo
{
    /// <summary>
    /// Mongo document for one audience of a place, campaign and page at a given timeline.
    /// </summary>
    public class AudienceObject
    {
        /// <summary>
        /// Left unset, so the driver assigns a new ObjectId on insert; left out of a replacement
        /// while unset, so a replace keeps the stored _id and an upsert gets a new one.
        /// </summary>
        [BsonId]
        [BsonIgnoreIfDefault]
        public ObjectId _id { get; set; }
        public long placeId { get; set; }
        public long campaignId { get; set; }

        public int timeline { get; set; }
        public string pageCode { get; set; }
        public List<string> audiencies { get; set; }
        public int audienceHash { get; set; }
    }
}
