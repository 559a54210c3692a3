using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using System;


namespace MigrageAudienceHash.DB.mongo
{
    public partial class MongoContext : IDisposable
    {
        public IMongoCollection<AudienceObject> AudienceObject => database.GetCollection<AudienceObject>("audience_object");

        /// <summary>
        /// Only drops the references; nothing is closed here.
        /// </summary>
        public void Dispose()
        {
            client = null;
            database = null;
        }
    }
}
