/*
 * Reads and writes AudienceObject documents through Program.mongodbContext. Program calls only
 * UpdateOrInsertOneAsync. That method looks up a document with the same place, campaign and page
 * code, then replaces it while keeping its id, or inserts the object when none exists.
 */
using MigrageAudienceHash.DB.mongo;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace MigrageAudienceHash.Service
{
    public class AudienceObjectService
    {
        /// <summary>
        /// The filter runs on the server, and the cursor is read batch by batch into one list; when
        /// nothing matches, the list comes back empty.
        /// </summary>
        public async Task<List<AudienceObject>> GetAudienceObjectByCondition(Expression<Func<AudienceObject, bool>> condition)
        {
            List<AudienceObject> audienceObjects = new List<AudienceObject>();

            IAsyncCursor<AudienceObject> cursor = await Program.mongodbContext.AudienceObject.FindAsync(condition);

            while (await cursor.MoveNextAsync())
            {
                audienceObjects.AddRange(cursor.Current);
            }

            return audienceObjects;
        }

        public async Task UpdateOrInsertOneAsync(AudienceObject audienceObject)
        {
            // If several documents share this key, only the first one found is replaced.
            var existAudienceObject = await Program.mongodbContext.AudienceObject
                                                         .Find(f => f.placeId == audienceObject.placeId
                                                         && f.campaignId == audienceObject.campaignId
                                                         && f.pageCode == audienceObject.pageCode)
                                                         .FirstOrDefaultAsync();

            // Copying the stored _id keeps the document's identity, so the replacement overwrites
            // every other field with the new values.
            if (existAudienceObject != null)
            {
                audienceObject._id = existAudienceObject._id;
                Program.mongodbContext.AudienceObject.ReplaceOne(f => f._id == audienceObject._id, audienceObject);
            }
            else
            {
                await Program.mongodbContext.AudienceObject.InsertOneAsync(audienceObject);
            }
        }

        public async Task InsertManyAsync(List<AudienceObject> audienceObjects)
        {
            await Program.mongodbContext.AudienceObject.InsertManyAsync(audienceObjects);
        }
    }
}
