/*
 * Returns the AudienceObject collection from Program.mongoDatabase each time the property is read.
 * Dispose does nothing, so nothing is held open.
 */
using MongoDB.Driver;
using System;

namespace MigrageAudienceHash.DB.mongo
{
    public class MongoContext : IDisposable
    {
        public void Dispose()
        {
        }

        public IMongoCollection<AudienceObject> AudienceObject
        {
            get
            {
                return Program.mongoDatabase.GetCollection<AudienceObject>(nameof(AudienceObject));
            }
        }
    }
}
