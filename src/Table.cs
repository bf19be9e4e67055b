/*
 * Holds a table's owning DB, its name, a separately stored namespace string and its Index list,
 * all as unchecked get/set properties.
 */
using System.Collections.Generic;

namespace MongodbManagementStudio
{
    public class Table
    {
        DB db;
        public DB DB
        {
            get { return db; }
            set { db = value; }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Stored apart from Name and DB, and nothing here derives it or keeps it in step with
        /// them.
        /// </summary>
        string nameSpace;
        public string Namespace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }

        List<Index> indexes;
        public List<Index> Indexes
        {
            get { return indexes; }
            set { indexes = value; }
        }
    }
}
