/*
 * Holds one index's data: its owning Table, a name, a list of IndexColumn entries and a unique
 * flag, all as plain get/set properties with no validation.
 */
using System.Collections.Generic;

namespace MongodbManagementStudio
{
    public class Index
    {
        Table table;
        public Table Table
        {
            get { return table; }
            set { table = value; }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Starts null, so callers must assign a list before adding columns.
        /// </summary>
        List<IndexColumn> indexColumns;
        public List<IndexColumn> IndexColumns
        {
            get { return indexColumns; }
            set { indexColumns = value; }
        }

        bool unique;
        public bool Unique
        {
            get { return unique; }
            set { unique = value; }
        }
    }
}
