// Stand-in for a MongoDB server, which can't run here. It answers the replacement driver in
// stubs/MongoDB.Driver from a data folder: one folder per database, in it one file
// <collection>.json per collection, one extended-JSON document per line, read on every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;

namespace Mongod
{
    public static class Program
    {
        static string dbpath;
        static readonly DateTime started = DateTime.UtcNow;
        static int connections;
        static int queries;
        static int commands;

        /// <summary>
        /// mongod.exe --port N --dbpath DIR: listens on 127.0.0.1 and serves each connection on
        /// its own thread.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = int.Parse(args[Array.IndexOf(args, "--port") + 1]);
            dbpath = args[Array.IndexOf(args, "--dbpath") + 1];
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("waiting for connections on 127.0.0.1:{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Reads requests { ns, query, limit }, a line each, and answers each with { docs }.
        /// </summary>
        static void Serve(TcpClient client)
        {
            Interlocked.Increment(ref connections);
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    BsonDocument request = BsonDocument.Parse(line);
                    BsonArray docs = new BsonArray(Find(request["ns"].AsString, request["query"].AsBsonDocument, request["limit"].ToInt32()));
                    writer.WriteLine(new BsonDocument("docs", docs).ToJson());
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            finally
            {
                client.Close();
                Interlocked.Decrement(ref connections);
            }
        }

        /// <summary>
        /// The documents of "db.collection" whose top-level fields equal every field of the query,
        /// in file order, at most limit of them (0: all). "db.$cmd" runs the query as a command.
        /// </summary>
        static IEnumerable<BsonDocument> Find(string ns, BsonDocument query, int limit)
        {
            string db = ns.Substring(0, ns.IndexOf('.'));
            string collection = ns.Substring(db.Length + 1);
            if (collection == "$cmd")
            {
                Interlocked.Increment(ref commands);
                return new[] { Command(db, query) };
            }
            Interlocked.Increment(ref queries);
            IEnumerable<BsonDocument> docs = collection == "system.namespaces"
                ? Collections(db).Select(name => new BsonDocument("name", db + "." + name))
                : Read(db, collection);
            docs = docs.Where(doc => query.All(field => doc.Contains(field.Name) && doc[field.Name].Equals(field.Value)));
            return limit > 0 ? docs.Take(limit) : docs;
        }

        static BsonDocument Command(string db, BsonDocument command)
        {
            string name = command.GetElement(0).Name;
            switch (name)
            {
                case "listDatabases":
                    BsonArray databases = new BsonArray(Directory.GetDirectories(dbpath).Select(Path.GetFileName).OrderBy(database => database, StringComparer.Ordinal).Select(database =>
                        new BsonDocument { { "name", database }, { "sizeOnDisk", Size(database) } }));
                    return new BsonDocument { { "databases", databases }, { "totalSize", databases.Sum(d => d["sizeOnDisk"].ToInt64()) }, { "ok", 1 } };
                case "serverStatus":
                    return new BsonDocument
                    {
                        { "host", Dns.GetHostName() },
                        { "uptime", (long)(DateTime.UtcNow - started).TotalSeconds },
                        { "localTime", DateTime.UtcNow },
                        { "connections", new BsonDocument("current", connections) },
                        { "opcounters", new BsonDocument { { "query", queries }, { "command", commands } } },
                        { "ok", 1 }
                    };
                case "dbstats":
                    return new BsonDocument
                    {
                        { "db", db },
                        { "collections", Collections(db).Count() },
                        { "objects", Collections(db).Sum(collection => Read(db, collection).Count) },
                        { "dataSize", Size(db) },
                        { "indexes", Read(db, "system.indexes").Count },
                        { "ok", 1 }
                    };
                case "collstats":
                    string collectionName = command[0].AsString;
                    string ns = db + "." + collectionName;
                    FileInfo file = new FileInfo(PathOf(db, collectionName));
                    if (!file.Exists)
                    {
                        return Error("ns not found");
                    }
                    return new BsonDocument
                    {
                        { "ns", ns },
                        { "count", Read(db, collectionName).Count },
                        { "size", file.Length },
                        { "nindexes", Read(db, "system.indexes").Count(index => index["ns"] == ns) },
                        { "ok", 1 }
                    };
                default:
                    return Error("no such cmd: " + name);
            }
        }

        static BsonDocument Error(string message)
        {
            return new BsonDocument { { "ok", 0 }, { "errmsg", message } };
        }

        /// <summary>
        /// The collections of a database, by file name; none for a database that isn't there.
        /// </summary>
        static IEnumerable<string> Collections(string db)
        {
            string folder = Path.Combine(dbpath, db);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.Ordinal)
                : Enumerable.Empty<string>();
        }

        static List<BsonDocument> Read(string db, string collection)
        {
            string file = PathOf(db, collection);
            return File.Exists(file)
                ? File.ReadAllLines(file).Where(line => line.Trim().Length > 0).Select(BsonDocument.Parse).ToList()
                : new List<BsonDocument>();
        }

        /// <summary>
        /// The file that holds a collection.
        /// </summary>
        static string PathOf(string db, string collection)
        {
            return Path.Combine(dbpath, db, collection + ".json");
        }

        /// <summary>
        /// The bytes of a database's files.
        /// </summary>
        static long Size(string db)
        {
            return Collections(db).Sum(collection => new FileInfo(PathOf(db, collection)).Length);
        }
    }
}
