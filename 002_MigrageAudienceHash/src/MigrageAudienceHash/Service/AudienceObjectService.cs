/*
 * Wraps reads, bulk inserts and upserts on the audience_object collection. Each call builds its
 * own MongoContext, so Program.config must already be loaded.
 */
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MigrageAudienceHash.Service
{
    public class AudienceObjectService
    {
        public async Task<List<AudienceObject>> GetAudienceObjectByCondition(Expression<Func<AudienceObject, bool>> condition)
        {
            using var db = new MongoContext();
            // Returns every matching document, or an empty list when none matches.
            return await db.AudienceObject.Find(condition).ToListAsync();
        }

        public async Task InsertManyAsync(List<AudienceObject> audienceObjects)
        {
            using var db = new MongoContext();
            // No existing match is looked up here; the caller decides between this and the upsert.
            await db.AudienceObject.InsertManyAsync(audienceObjects);
        }

        public async Task UpdateOrInsertOneAsync(AudienceObject audienceObject)
        {
            using var db = new MongoContext();
            // Replaces the first document with the same audienceHash and timeline, or inserts when
            // none matches.
            await db.AudienceObject.ReplaceOneAsync(c => c.audienceHash == audienceObject.audienceHash && c.timeline == audienceObject.timeline, audienceObject,
                 new ReplaceOptions { IsUpsert = true });
        }
    }
}
