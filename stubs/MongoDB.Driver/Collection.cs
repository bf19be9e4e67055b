// Stand-in for the old MongoDB C# driver: a collection and its queries.
using System.Collections.Generic;
using System.Linq;

namespace MongoDB.Driver
{
    public interface IMongoCollection
    {
        ICursor Find(Document query);

        Document FindOne(Document query);
    }

    public interface ICursor
    {
        ICursor Limit(int limit);

        IEnumerable<Document> Documents { get; }
    }

    /// <summary>
    /// A collection named "db.collection"; its cursors run their query when Documents is read.
    /// </summary>
    class Collection : IMongoCollection, ICursor
    {
        Mongo mongo;
        string fullName;
        Document query;
        int limit;

        internal Collection(Mongo mongo, string fullName)
        {
            this.mongo = mongo;
            this.fullName = fullName;
        }

        public ICursor Find(Document query)
        {
            return new Collection(mongo, fullName) { query = query };
        }

        /// <summary>
        /// The first document that matches, or null.
        /// </summary>
        public Document FindOne(Document query)
        {
            return Find(query).Limit(1).Documents.FirstOrDefault();
        }

        public ICursor Limit(int limit)
        {
            this.limit = limit;
            return this;
        }

        public IEnumerable<Document> Documents
        {
            get { return mongo.Query(fullName, query, limit); }
        }
    }
}
