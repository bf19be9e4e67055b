// Stand-in for the old MongoDB C# driver: one database of a server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MongoDB.Driver
{
    /// <summary>
    /// A database, reached through the connection that made it.
    /// </summary>
    public class Database
    {
        Mongo mongo;
        string name;

        internal Database(Mongo mongo, string name)
        {
            this.mongo = mongo;
            this.name = name;
        }

        public IMongoCollection this[string collectionName]
        {
            get { return GetCollection(collectionName); }
        }

        public IMongoCollection GetCollection(string collectionName)
        {
            return new Collection(mongo, name + "." + collectionName);
        }

        /// <summary>
        /// Runs a command on "db.$cmd"; a reply whose ok is not 1 throws with the server's errmsg.
        /// </summary>
        public Document SendCommand(Document command)
        {
            Document reply = mongo.Query(name + ".$cmd", command, 1)[0];
            if (Convert.ToDouble(reply["ok"]) != 1)
            {
                throw new InvalidOperationException(Convert.ToString(reply["errmsg"]));
            }
            return reply;
        }

        /// <summary>
        /// The full names, "db.collection", that system.namespaces holds.
        /// </summary>
        public List<string> GetCollectionNames()
        {
            return this["system.namespaces"].Find(new Document()).Documents.Select(doc => doc["name"].ToString()).ToList();
        }
    }
}
