/*
 * Holds only a back-reference to the Index it belongs to.
 */
namespace MongodbManagementStudio
{
    public class IndexColumn
    {
        Index index;
        public Index Index
        {
            get { return index; }
            set { index = value; }
        }
    }
}
