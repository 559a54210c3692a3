/*
 * Opens a MongoDB client and database from Program.config, which must be bound before
 * construction, and exposes the audience_object collection.
 */
using MigrageAudienceHash;
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using System;


namespace MigrageAudienceHash.DB.mongo
{
    public partial class MongoContext : IDisposable
    {
        private MongoClient client;
        private IMongoDatabase database;

        public MongoContext()
        {
            client = new MongoClient(Program.config.MongoDbConnectionString);
            database = client.GetDatabase(Program.config.MongoDbName);
        }

        public IMongoCollection<AudienceObject> AudienceObject => database.GetCollection<AudienceObject>("audience_object");

        /// <summary>
        /// Dispose only clears both fields; after it, the AudienceObject property throws.
        /// </summary>
        public void Dispose()
        {
            client = null;
            database = null;
        }
    }
}
