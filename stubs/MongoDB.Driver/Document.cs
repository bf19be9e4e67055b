// Stand-in for the old MongoDB C# driver: a document as the program reads it.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver
{
    /// <summary>
    /// String keys in insertion order; a missing key reads as null. A nested document is a
    /// Document, an array of documents a List&lt;Document&gt;, other values plain .NET values.
    /// </summary>
    public class Document : OrderedDictionary
    {
        public Document Append(string key, object value)
        {
            Add(key, value);
            return this;
        }

        internal BsonDocument ToBsonDocument()
        {
            BsonDocument bson = new BsonDocument();
            foreach (DictionaryEntry entry in this)
            {
                Document inner = entry.Value as Document;
                bson.Add((string)entry.Key, inner != null ? inner.ToBsonDocument() : BsonValue.Create(entry.Value));
            }
            return bson;
        }

        internal static object FromBson(BsonValue value)
        {
            if (value.IsBsonDocument)
            {
                Document document = new Document();
                foreach (BsonElement element in value.AsBsonDocument)
                {
                    document.Add(element.Name, FromBson(element.Value));
                }
                return document;
            }
            if (value.IsBsonArray)
            {
                BsonArray array = value.AsBsonArray;
                if (array.All(item => item.IsBsonDocument))
                {
                    return array.Select(item => (Document)FromBson(item)).ToList();
                }
                return array.Select(FromBson).ToList();
            }
            return BsonTypeMapper.MapToDotNetValue(value);
        }
    }
}
