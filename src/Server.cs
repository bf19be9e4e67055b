/*
 * Holds a server's address, total size, database list and status flag as unchecked get/set
 * properties, and derives Name from IP and Port.
 */
using System.Collections.Generic;

namespace MongodbManagementStudio
{
    public class Server
    {
        string ip;
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }

        string port;
        public string Port
        {
            get { return port; }
            set { port = value; }
        }

        long totalSize;
        public long TotalSize
        {
            get { return totalSize; }
            set { totalSize = value; }
        }

        public string Name
        {
            get { return string.Format("{0}:{1}", this.IP, this.Port); }
        }

        List<DB> dbs;
        public List<DB> DBs
        {
            get { return dbs; }
            set { dbs = value; }
        }

        bool isOK;
        public bool IsOK
        {
            get { return isOK; }
            set { isOK = value; }
        }
    }
}
