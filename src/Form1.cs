/*
 * Reads a list of MongoDB servers from servers.xml, queries each server in parallel for its
 * databases, collections and indexes, and shows the result as a tree on the left. Selecting a node
 * fetches live statistics into the right-hand tree. The static server list is the shared state:
 * load_DoWork fills it on background threads, and load_RunWorkerCompleted reads it on the UI
 * thread to build the tree. Server, DB, Table and Index objects sit in node Tags and link upward,
 * so later handlers can reach connection details from any node. Network calls run off the UI
 * thread and pass their output back through BeginInvoke, with each error message inserted at the
 * top of the error list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Driver;
using System.Xml.Linq;
using System.IO;
using MongodbManagementStudio.Properties;
using System.Threading;

namespace MongodbManagementStudio
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared by every load: load_DoWork clears and refills it, and the completion handler then
        /// reads it to rebuild the tree, so its contents are only complete once the load has
        /// finished.
        /// </summary>
        readonly static List<Server> servers = new List<Server>();

        /// <summary>
        /// Filled with a server's IP and Port, so host db1 with port 27017 gives
        /// "Server=db1:27017". Every connection in this form is built from it.
        /// </summary>
        readonly static string connStringTemplate = "Server={0}:{1}";

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The info tree takes the list tree's font, so both panes render text the same way.
            info.Font = list.Font;
            SetList();
        }

        private void SetList()
        {
            // BackgroundWorker raises RunWorkerCompleted on the thread that started it, here the
            // UI thread, which is why the completion handler may touch controls directly.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(load_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(load_RunWorkerCompleted);
            // The server list is shared, so a refresh waits until this load has finished.
            listrefresh.Enabled = false;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread after load_DoWork returns or throws; an exception from DoWork
        /// arrives as e.Error, and the tree is still rebuilt from whatever servers were added
        /// before the failure.
        /// </summary>
        private void load_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            listrefresh.Enabled = true;
            if (e.Error != null)
            {
                error.Items.Insert(0, e.Error.Message);
            }
            // The tree is rebuilt from scratch on each load. Servers whose connection failed stay
            // in it but are drawn in red.
            list.Nodes.Clear();
            list.Nodes.AddRange(servers.Select(server =>
                new TreeNode()
                {
                    Name = server.Name,
                    Text = server.Name,
                    Tag = server,
                    ForeColor = server.IsOK ? Color.Black : Color.Red
                }
            ).ToArray());
            // Each level adds a grey group node first and then looks it up again by name to attach
            // the children, giving server → database group → databases → table group → tables →
            // index group → indexes.
            foreach (Server server in servers)
            {
                TreeNode serverNode = list.Nodes.Find(server.Name, false)[0];
                serverNode.Nodes.Add(new TreeNode()
                {
                    Name = Resources.DATABASE,
                    Text = Resources.DATABASE,
                    ForeColor = Color.Gray
                });
                serverNode.Nodes.Find(Resources.DATABASE, false)[0].Nodes.AddRange(
                    server.DBs.Select(db => new TreeNode()
                {
                    Name = db.Name,
                    Text = db.Name,
                    Tag = db
                }).ToArray());
                server.DBs.ForEach(db =>
                {
                    TreeNode dbNode = serverNode.Nodes.Find(Resources.DATABASE, false)[0].Nodes.Find(db.Name, false)[0];
                    dbNode.Nodes.Add(new TreeNode()
                    {
                        Name = Resources.TABLE,
                        Text = Resources.TABLE,
                        ForeColor = Color.Gray
                    });
                    dbNode.Nodes.Find(Resources.TABLE, false)[0].Nodes.AddRange(
                        db.Tables.Select(t => new TreeNode()
                          {
                              Name = t.Name,
                              Text = t.Name,
                              Tag = t
                          }).ToArray());
                    db.Tables.ForEach(t =>
                        {
                            TreeNode tableNode = dbNode.Nodes.Find(Resources.TABLE, false)[0].Nodes.Find(t.Name, false)[0];
                            tableNode.Nodes.Add(new TreeNode()
                            {
                                Name = Resources.INDEX,
                                Text = Resources.INDEX,
                                ForeColor = Color.Gray
                            });
                            tableNode.Nodes.Find(Resources.INDEX, false)[0].Nodes.AddRange(t.Indexes.Select(i => new TreeNode()
                            {
                                Name = i.Name,
                                Text = i.Name,
                                Tag = i
                            }).ToArray());
                        });
                });
            }
        }

        private void load_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing first means a refresh replaces the previous servers rather than appending
            // to them.
            servers.Clear();

            #region configuration
            // The file must sit next to the executable, and each Server element needs IP and Port
            // attributes. A missing file or attribute throws here, and the exception reaches the
            // completion handler as e.Error.
            var doc = XDocument.Load(Path.Combine(Application.StartupPath, "servers.xml"));
            servers.AddRange(doc.Descendants("Server").Select(node =>
                                new Server()
                                {
                                    DBs = new List<DB>(),
                                    IP = node.Attribute("IP").Value,
                                    Port = node.Attribute("Port").Value
                                }));
            #endregion

            // One thread per server lets slow or unreachable servers be probed at the same time;
            // each thread writes only into its own Server object.
            Thread[] threads = new Thread[servers.Count];
            for (int i = 0; i < servers.Count; i++)
            {
                // The index is passed through Start rather than captured, because every lambda in
                // the loop would share the single loop variable i and could read a later value.
                threads[i] = new Thread((serverIndex) =>
                {
                    Server server = servers[(int)serverIndex];
                    using (Mongo mongo = new Mongo(string.Format(connStringTemplate, server.IP, server.Port)))
                    {
                        try
                        {
                            mongo.Connect();
                            // Set as soon as the connection succeeds; the catch below sets it back
                            // to false if any later query fails, so a server is red whenever its
                            // listing is incomplete.
                            server.IsOK = true;
                            Database db = mongo.GetDatabase("admin");
                            // The listDatabases command on the admin database returns the total
                            // size and a databases array with each database's name and sizeOnDisk.
                            Document dbList = db.SendCommand(new Document().Append("listDatabases", 1));
                            server.TotalSize = Convert.ToInt64(dbList["totalSize"]);

                            var dbs = dbList["databases"] as List<Document>;
                            server.DBs.AddRange(dbs.Select(d => new DB()
                                                            {
                                                                Name = d["name"].ToString(),
                                                                Size = Convert.ToInt64(d["sizeOnDisk"]),
                                                                Tables = new List<Table>(),
                                                                Server = server
                                                            }));

                            server.DBs.ForEach(d =>
                            {
                                Database database = mongo.GetDatabase(d.Name);
                                IMongoCollection col = database.GetCollection("system.namespaces");
                                col.Find(new Document());
                                // Collection names containing $ are dropped before the tables are
                                // built.
                                d.Tables.AddRange(from t in database.GetCollectionNames()
                                                  where !t.Contains("$")
                                                  select new Table()
                                                  {
                                                      // The name shown is everything after the first dot,
                                                      // so "shop.orders" gives IndexOf 4, Substring
                                                      // ".orders" and, after TrimStart, "orders";
                                                      // "shop.a.b" gives "a.b".
                                                      Namespace = t,
                                                      Name = t.Substring(t.IndexOf('.')).TrimStart('.'),
                                                      Indexes = new List<Index>(),
                                                      DB = d
                                                  });
                                d.Tables.ForEach(t =>
                                {
                                    // Indexes are matched by the table's full namespace in
                                    // system.indexes, one query per table, over the same
                                    // connection.
                                    ICursor cursor = database["system.indexes"].Find(new Document().Append("ns", t.Namespace));
                                    foreach (Document indexDoc in cursor.Documents)
                                    {
                                        // Convert.ToBoolean turns a null value into false, so an
                                        // index document whose unique value is null is recorded as
                                        // not unique.
                                        t.Indexes.Add(new Index()
                                        {
                                            Name = indexDoc["name"].ToString(),
                                            Unique = Convert.ToBoolean(indexDoc["unique"]),
                                            Table = t
                                        });
                                    }
                                });

                            });
                        }
                        catch (Exception ex)
                        {
                            server.IsOK = false;
                            // This thread does not own the error list, so the insert is queued
                            // onto the list's UI thread with BeginInvoke.
                            error.BeginInvoke(new Action(() => error.Items.Insert(0, ex.Message)));
                        }
                    }
                });
                threads[i].Start(i);
            }

            foreach (Thread thread in threads)
            {
                // Every server's listing is finished before the tree is drawn from it.
                thread.Join();
            }
        }

        private void list_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetInfo(e.Node);
        }

        /// <summary>
        /// Each call starts its own thread and opens its own connection. Only nodes tagged with a
        /// Server, DB or Table load anything; group and index nodes leave the info tree as it was.
        /// </summary>
        private void SetInfo(TreeNode node)
        {
            new Thread(() =>
            {
                try
                {
                    if (node.Tag is Server)
                    {
                        Server server = node.Tag as Server;
                        using (Mongo mongo = new Mongo(string.Format(connStringTemplate, server.IP, server.Port)))
                        {
                            mongo.Connect();
                            Database db = mongo.GetDatabase("admin");
                            // serverStatus is an admin command, so it is sent to the admin
                            // database whatever database the node belongs to.
                            Document doc = db.SendCommand(new Document().Append("serverStatus", 1));
                            BindDocumentToTreeView(node.Text + " " + Resources.DETAIL, doc, info);
                        }
                    }
                    if (node.Tag is DB)
                    {
                        DB db = node.Tag as DB;
                        using (Mongo mongo = new Mongo(string.Format(connStringTemplate, db.Server.IP, db.Server.Port)))
                        {
                            mongo.Connect();
                            Database database = mongo.GetDatabase(db.Name);
                            Document doc = database.SendCommand(new Document().Append("dbstats", 1));
                            BindDocumentToTreeView(node.Text + " " + Resources.DETAIL, doc, info);
                        }
                    }
                    if (node.Tag is Table)
                    {
                        Table t = node.Tag as Table;
                        using (Mongo mongo = new Mongo(string.Format(connStringTemplate, t.DB.Server.IP, t.DB.Server.Port)))
                        {
                            mongo.Connect();
                            Database db = mongo.GetDatabase(t.DB.Name);
                            // collstats takes the short collection name because the command is
                            // sent to the table's own database.
                            Document doc = db.SendCommand(new Document().Append("collstats", t.Name));
                            BindDocumentToTreeView(node.Text + " " + Resources.DETAIL, doc, info);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error.BeginInvoke(new Action(() => error.Items.Insert(0, ex.Message)));
                }
            }).Start();
        }

        /// <summary>
        /// Can be called from any thread: the work is queued onto the target tree's UI thread and
        /// this method returns without waiting. The tree is replaced with one root named after the
        /// node, filled from the document, fully expanded, and that root is selected.
        /// </summary>
        private void BindDocumentToTreeView(string name, Document doc, TreeView tv)
        {
            tv.BeginInvoke(new Action(() =>
            {
                tv.Nodes.Clear();
                tv.Nodes.Add(new TreeNode(name));
                BindDocumentToNode(doc, tv.Nodes[0]);
                tv.ExpandAll();
                tv.SelectedNode = tv.Nodes[0];
            }));
        }

        /// <summary>
        /// Recurses through nested documents: {ok:1, mem:{resident:5}} gives a leaf "ok : 1" and a
        /// branch "mem" holding the leaf "resident : 5". Any value that is not a Document becomes a
        /// single leaf showing its string form.
        /// </summary>
        private void BindDocumentToNode(Document doc, TreeNode node)
        {
            foreach (string key in doc.Keys)
            {
                if (doc[key] is Document)
                {
                    // Add returns the position of the new node, which is used to descend into it.
                    int index = node.Nodes.Add(new TreeNode()
                    {
                        Name = key,
                        Text = key
                    });
                    BindDocumentToNode(doc[key] as Document, node.Nodes[index]);
                }
                else
                {
                    node.Nodes.Add(new TreeNode(string.Format("{0} : {1}", key, doc[key])));
                }
            }
        }

        private void inforefresh_Click(object sender, EventArgs e)
        {
            // Re-runs the statistics query for whatever node is selected in the list tree.
            SetInfo(list.SelectedNode);
        }

        private void listrefresh_Click(object sender, EventArgs e)
        {
            SetList();
        }

        private void listExpand_Click(object sender, EventArgs e)
        {
            list.ExpandAll();
        }

        private void listCollapse_Click(object sender, EventArgs e)
        {
            list.CollapseAll();
        }

        private void infoExpand_Click(object sender, EventArgs e)
        {
            info.ExpandAll();
        }

        private void infoCollapse_Click(object sender, EventArgs e)
        {
            info.CollapseAll();
        }

        private void list_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Right-clicking selects the node under the pointer, which also raises AfterSelect
                // and loads that node's statistics.
                TreeNode node = list.GetNodeAt(e.Location);
                list.SelectedNode = node;
                if (node != null)
                {
                    if (node.Tag is Table)
                    {
                        // Only table nodes get the menu, and the node is stored in the menu's Tag
                        // so the menu handlers can find which table was clicked.
                        node.ContextMenuStrip = tablemenu;
                        node.ContextMenuStrip.Tag = node;
                    }
                }
            }
        }

        private void viewtop1records_Click(object sender, EventArgs e)
        {
            // The table is found through the clicked item's owning menu and its Tag, the node
            // stored there by list_MouseDown.
            new Thread(() =>
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                ContextMenuStrip menu = item.Owner as ContextMenuStrip;
                TreeNode node = menu.Tag as TreeNode;
                Table t = node.Tag as Table;
                try
                {
                    using (Mongo mongo = new Mongo(string.Format(connStringTemplate, t.DB.Server.IP, t.DB.Server.Port)))
                    {
                        mongo.Connect();
                        Database db = mongo.GetDatabase(t.DB.Name);
                        // An empty collection makes FindOne return null, so an empty document
                        // stands in and the info tree shows only the root.
                        Document doc = db.GetCollection(t.Name).FindOne(new Document()) ?? new Document();
                        BindDocumentToTreeView(node.Text, doc, info);
                    }
                }
                catch (Exception ex)
                {
                    error.BeginInvoke(new Action(() => error.Items.Insert(0, ex.Message)));
                }
            }).Start();
        }

        private void viewtop10records_Click(object sender, EventArgs e)
        {
            new Thread(() =>
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                ContextMenuStrip menu = item.Owner as ContextMenuStrip;
                TreeNode node = menu.Tag as TreeNode;
                Table t = node.Tag as Table;
                try
                {
                    using (Mongo mongo = new Mongo(string.Format(connStringTemplate, t.DB.Server.IP, t.DB.Server.Port)))
                    {
                        mongo.Connect();
                        Database db = mongo.GetDatabase(t.DB.Name);
                        // Limit(10) caps the result, and a smaller collection simply returns fewer
                        // records.
                        var cursor = db.GetCollection(t.Name).Find(new Document()).Limit(10);
                        var records = cursor.Documents.ToList();
                        Document doc = new Document();
                        for (int i = 0; i < records.Count; i++)
                        {
                            // Each record is keyed by its position, "0" to "9", so
                            // BindDocumentToNode shows every record as its own expandable branch.
                            doc.Add(i.ToString(), records[i]);
                        }
                        BindDocumentToTreeView(node.Text, doc, info);
                    }
                }
                catch (Exception ex)
                {
                    error.BeginInvoke(new Action(() => error.Items.Insert(0, ex.Message)));
                }
            }).Start();
        }
    }
}
