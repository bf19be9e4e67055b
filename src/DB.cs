/*
 * A plain holder for one database: its server, name, size and list of tables, each a property that
 * reads and writes its own field with no checks, copies or change notices.
 */
using System.Collections.Generic;

namespace MongodbManagementStudio
{
    /// <summary>
    /// One database of a server. Tables and Server stay null until assigned.
    /// </summary>
    public class DB
    {
        Server server;
        public Server Server
        {
            get { return server; }
            set { server = value; }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        long size;
        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        List<Table> tables;
        public List<Table> Tables
        {
            get { return tables; }
            set { tables = value; }
        }
    }
}
