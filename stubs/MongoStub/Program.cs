// MongoDB stand-in (stub): a small MongoDB wire-protocol server on 127.0.0.1 that holds its
// collections in memory, so that the MigrageAudienceHash programs' MongoDB.Driver code runs
// unchanged where no MongoDB server can be had. It does only what those programs call: the
// handshake (hello/isMaster as OP_QUERY answered by OP_REPLY, later commands as OP_MSG), find with
// an equality filter on top-level fields (and $and) and a limit, insert, update with a replacement
// document and upsert, and a plain ok for endSessions and killCursors. It is not MongoDB.
// Start: dotnet run --project stubs/MongoStub -- [port]   (port 27017 by default)
using System.Net;
using System.Net.Sockets;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

var port = args.Length > 0 ? int.Parse(args[0]) : 27017;
var store = new Dictionary<string, List<BsonDocument>>();
var connections = 0;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"MongoStub listening on 127.0.0.1:{port}");
while (true)
{
    var tcp = await listener.AcceptTcpClientAsync();
    var connectionId = Interlocked.Increment(ref connections);
    _ = Task.Run(() => Serve(tcp, connectionId));
}

async Task Serve(TcpClient tcp, int connectionId)
{
    using var stream = tcp.GetStream();
    var header = new byte[16];
    try
    {
        while (true)
        {
            await stream.ReadExactlyAsync(header);
            var body = new byte[BitConverter.ToInt32(header, 0) - 16];
            await stream.ReadExactlyAsync(body);
            var requestId = BitConverter.ToInt32(header, 4);
            var opCode = BitConverter.ToInt32(header, 12);
            var at = 4;
            if (opCode == 2004)
            {
                // OP_QUERY: flags, full collection name, skip, return count, then the command.
                while (body[at] != 0) at++;
                at += 9;
                var reply = Run(ReadDocument(body, ref at), connectionId).ToBson();
                await Send(stream, requestId, 1, [.. new byte[4], .. BitConverter.GetBytes(0L), .. new byte[4], .. BitConverter.GetBytes(1), .. reply]);
            }
            else if (opCode == 2013)
            {
                // OP_MSG: flag bits, then sections; kind 0 is the command, kind 1 a named sequence
                // of documents that belongs in the command under that name.
                var end = body.Length - ((BitConverter.ToUInt32(body, 0) & 1) != 0 ? 4 : 0);
                var command = new BsonDocument();
                var sequences = new List<BsonElement>();
                while (at < end)
                {
                    if (body[at++] == 0)
                    {
                        command = ReadDocument(body, ref at);
                        continue;
                    }
                    var sectionEnd = at + BitConverter.ToInt32(body, at);
                    var nameStart = at += 4;
                    while (body[at] != 0) at++;
                    var name = Encoding.UTF8.GetString(body, nameStart, at++ - nameStart);
                    var documents = new BsonArray();
                    while (at < sectionEnd) documents.Add(ReadDocument(body, ref at));
                    sequences.Add(new BsonElement(name, documents));
                }
                command.AddRange(sequences);
                await Send(stream, requestId, 2013, [.. new byte[4], 0, .. Run(command, connectionId).ToBson()]);
            }
            else
            {
                return;
            }
        }
    }
    catch (Exception ex) when (ex is IOException || ex is EndOfStreamException)
    {
    }
}

async Task Send(NetworkStream stream, int responseTo, int opCode, byte[] payload)
{
    var message = new byte[16 + payload.Length];
    BitConverter.GetBytes(message.Length).CopyTo(message, 0);
    BitConverter.GetBytes(Random.Shared.Next()).CopyTo(message, 4);
    BitConverter.GetBytes(responseTo).CopyTo(message, 8);
    BitConverter.GetBytes(opCode).CopyTo(message, 12);
    payload.CopyTo(message, 16);
    await stream.WriteAsync(message);
}

BsonDocument ReadDocument(byte[] body, ref int at)
{
    var length = BitConverter.ToInt32(body, at);
    var document = BsonSerializer.Deserialize<BsonDocument>(body[at..(at + length)]);
    at += length;
    return document;
}

BsonDocument Run(BsonDocument command, int connectionId)
{
    var name = command.GetElement(0).Name.ToLowerInvariant();
    if (name == "hello" || name == "ismaster")
    {
        return new BsonDocument
        {
            { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
            { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 },
            { "maxWriteBatchSize", 100000 }, { "localTime", DateTime.UtcNow },
            { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", connectionId },
            { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "ok", 1.0 }
        };
    }
    if (name == "endsessions" || name == "killcursors")
    {
        return new BsonDocument("ok", 1.0);
    }
    if (name != "find" && name != "insert" && name != "update")
    {
        return new BsonDocument { { "ok", 0.0 }, { "errmsg", $"no such command: '{name}'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
    }
    var ns = command.GetValue("$db", "test").AsString + "." + command[0].AsString;
    lock (store)
    {
        if (!store.TryGetValue(ns, out var collection))
        {
            store[ns] = collection = new List<BsonDocument>();
        }
        if (name == "find")
        {
            var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
            var limit = Math.Abs(command.GetValue("limit", 0).ToInt32());
            var found = collection.Where(d => Matches(d, filter)).Take(limit > 0 ? limit : int.MaxValue);
            return new BsonDocument
            {
                { "cursor", new BsonDocument { { "firstBatch", new BsonArray(found) }, { "id", 0L }, { "ns", ns } } },
                { "ok", 1.0 }
            };
        }
        var writeErrors = new BsonArray();
        var upserted = new BsonArray();
        int n = 0, modified = 0;
        var ordered = command.GetValue("ordered", true).ToBoolean();
        var items = command.GetValue(name == "insert" ? "documents" : "updates").AsBsonArray;
        for (var index = 0; index < items.Count && !(ordered && writeErrors.Count > 0); index++)
        {
            var item = items[index].AsBsonDocument;
            string error = null;
            var code = 11000;
            if (name == "insert")
            {
                error = Insert(collection, WithId(item, item.GetValue("_id", ObjectId.GenerateNewId())));
                n += error == null ? 1 : 0;
            }
            else
            {
                var query = item["q"].AsBsonDocument;
                var replacement = item["u"].AsBsonDocument;
                var existing = collection.FirstOrDefault(d => Matches(d, query));
                if (replacement.Names.Any(e => e.StartsWith('$')))
                {
                    (code, error) = (9, "only replacement documents are supported by this stand-in");
                }
                else if (existing == null && item.GetValue("upsert", false).ToBoolean())
                {
                    var id = replacement.GetValue("_id", query.GetValue("_id", ObjectId.GenerateNewId()));
                    error = Insert(collection, WithId(replacement, id));
                    if (error == null)
                    {
                        upserted.Add(new BsonDocument { { "index", index }, { "_id", id } });
                        n++;
                    }
                }
                else if (existing != null && replacement.Contains("_id") && !Same(replacement["_id"], existing["_id"]))
                {
                    (code, error) = (66, $"After applying the update, the (immutable) field '_id' was found to have been altered to _id: {replacement["_id"]}");
                }
                else if (existing != null)
                {
                    collection[collection.IndexOf(existing)] = WithId(replacement, existing["_id"]);
                    n++;
                    modified++;
                }
            }
            if (error != null)
            {
                writeErrors.Add(new BsonDocument { { "index", index }, { "code", code }, { "errmsg", error } });
            }
        }
        var result = new BsonDocument("n", n);
        if (name == "update") result["nModified"] = modified;
        if (upserted.Count > 0) result["upserted"] = upserted;
        if (writeErrors.Count > 0) result["writeErrors"] = writeErrors;
        result["ok"] = 1.0;
        return result;
    }
}

string Insert(List<BsonDocument> collection, BsonDocument document)
{
    if (collection.Any(d => Same(d["_id"], document["_id"])))
    {
        return $"E11000 duplicate key error collection index: _id_ dup key: {{ _id: {document["_id"]} }}";
    }
    collection.Add(document);
    return null;
}

BsonDocument WithId(BsonDocument document, BsonValue id)
{
    var stored = new BsonDocument("_id", id);
    stored.AddRange(document.Where(e => e.Name != "_id"));
    return stored;
}

bool Matches(BsonDocument document, BsonDocument filter)
{
    return filter.All(e => e.Name == "$and"
        ? e.Value.AsBsonArray.All(part => Matches(document, part.AsBsonDocument))
        : Same(document.GetValue(e.Name, BsonNull.Value), e.Value));
}

bool Same(BsonValue left, BsonValue right)
{
    return left.IsNumeric && right.IsNumeric ? left.ToDecimal() == right.ToDecimal() : left.Equals(right);
}
