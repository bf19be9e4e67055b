// Stand-in for the old MongoDB C# driver: a connection to the stand-in server stubs/mongod.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using MongoDB.Bson;

namespace MongoDB.Driver
{
    /// <summary>
    /// A connection to one server, named by a connection string "Server=host:port". Each request
    /// and each reply is one line of extended JSON.
    /// </summary>
    public class Mongo : IDisposable
    {
        string host;
        int port;
        TcpClient client;
        StreamReader reader;
        StreamWriter writer;

        public Mongo(string connectionString)
        {
            string[] address = connectionString.Substring(connectionString.IndexOf('=') + 1).Split(':');
            host = address[0];
            port = int.Parse(address[1]);
        }

        /// <summary>
        /// Opens the connection; a socket error, such as a refused connection, is let through.
        /// </summary>
        public void Connect()
        {
            client = new TcpClient(host, port);
            reader = new StreamReader(client.GetStream());
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        }

        public Database GetDatabase(string name)
        {
            return new Database(this, name);
        }

        /// <summary>
        /// Sends a query on the namespace "db.collection" and gives the documents of the reply, at
        /// most limit of them, all for 0.
        /// </summary>
        internal List<Document> Query(string ns, Document query, int limit)
        {
            BsonDocument request = new BsonDocument { { "ns", ns }, { "query", query.ToBsonDocument() }, { "limit", limit } };
            writer.WriteLine(request.ToJson());
            string reply = reader.ReadLine();
            if (reply == null)
            {
                throw new IOException("The server closed the connection.");
            }
            return BsonDocument.Parse(reply)["docs"].AsBsonArray.Select(doc => (Document)Document.FromBson(doc)).ToList();
        }

        public void Dispose()
        {
            if (client != null)
            {
                client.Close();
            }
        }
    }
}
