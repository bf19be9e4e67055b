/*
 * Each test instance builds a "shop" database of three collections in a temporary folder, starts
 * Mongod.Program on a free loopback port and waits until it accepts connections. Start writes
 * servers.xml and queues the program's entry point onto the one UI thread, and every later read of
 * or action on the form goes through On or Do, which invoke onto that thread. WaitFor polls for up
 * to twenty seconds where a result may arrive later. Dispose closes the form, freeing the UI
 * thread for the next Main, and deletes servers.xml and the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MongodbManagementStudio.Tests
{
    /// <summary>
    /// Each test starts the stand-in server on a small data folder, starts the program as its Main
    /// does with servers.xml where Form1 reads it, drives the window's own controls and reads what
    /// its trees and error list show.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Mono's WinForms marshals to the first thread that ran a message loop, so each test runs
        /// the program's Main on this one thread.
        /// </summary>
        static readonly BlockingCollection<MethodInfo> mains = new BlockingCollection<MethodInfo>();

        /// <summary>
        /// A fresh random folder per test instance, deleted with its contents by Dispose.
        /// </summary>
        readonly string dbpath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string serversXml = Path.Combine(Application.StartupPath, "servers.xml");
        readonly int port = FreePort();
        readonly string server;
        Form1 form;

        /// <summary>
        /// Starts one background thread that runs each queued entry point in turn;
        /// GetConsumingEnumerable blocks until the next Start adds one, and a Main returns only
        /// once its form closes, so windows never overlap.
        /// </summary>
        static Form1Tests()
        {
            Thread ui = new Thread(() =>
            {
                foreach (MethodInfo main in mains.GetConsumingEnumerable())
                {
                    main.Invoke(null, null);
                }
            }) { IsBackground = true };
            // Main's [STAThread] affects only a thread the runtime starts, so this thread sets its
            // apartment itself.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public Form1Tests()
        {
            server = "127.0.0.1:" + port;
            // Customers has one null phone and one document with no phone; orders holds _id 1 to
            // 11, one more than the ten-record view shows; system.indexes lists two indexes for
            // customers and one for orders.
            Directory.CreateDirectory(Path.Combine(dbpath, "shop"));
            Write("customers", "{ _id : 1, phone : null, email : 'a@x' }", "{ _id : 2, email : 'b@x' }");
            Write("orders", Enumerable.Range(1, 11).Select(i => "{ _id : " + i + " }").ToArray());
            Write("system.indexes", "{ name : '_id_', ns : 'shop.customers' }", "{ name : 'email_1', ns : 'shop.customers', unique : true }", "{ name : '_id_', ns : 'shop.orders' }");
            // A background thread, so the server's endless accept loop doesn't keep the test
            // process alive.
            new Thread(() => Mongod.Program.Main(new[] { "--port", port.ToString(), "--dbpath", dbpath })) { IsBackground = true }.Start();
            WaitFor(() =>
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        public void Dispose()
        {
            if (form != null)
            {
                // Closing the form ends its Application.Run, so the UI thread's Main returns and
                // the next queued one can start.
                Do(form.Close);
            }
            File.Delete(serversXml);
            Directory.Delete(dbpath, true);
        }

        [Fact]
        public void LoadFillsServerDatabasesCollectionsAndIndexes()
        {
            // Each connection through this port waits 1.5 seconds before reaching the server, so
            // one of the two servers loads late.
            int slow = SlowPort();
            Start(port, slow);
            Assert.Equal(Color.Black, On(() => Node(server).ForeColor));
            // Checked with no wait, so the slow server's collections must be in the tree by the
            // time Start returns.
            Assert.NotNull(On(() => Node("127.0.0.1:" + slow, "Databases", "shop", "Tables", "orders")));
            Assert.NotNull(On(() => Node(server, "Databases", "shop", "Tables", "customers", "Indexes", "email_1")));
            Assert.NotNull(On(() => Node(server, "Databases", "shop", "Tables", "orders", "Indexes", "_id_")));
        }

        [Fact]
        public void UnreachableServerIsRedWithItsErrorWhileTheOtherLoads()
        {
            int unreachable = FreePort();
            Start(unreachable, port);
            Assert.Equal(Color.Red, On(() => Node("127.0.0.1:" + unreachable).ForeColor));
            WaitFor(() => Errors().Contains("refused"));
            Assert.NotNull(On(() => Node(server, "Databases", "shop", "Tables", "orders")));
        }

        [Fact]
        public void LeftRefreshShowsACollectionAddedSince()
        {
            Start(port);
            Write("invoices", "{ _id : 1 }");
            Click("listrefresh");
            WaitFor(() => On(() => Node(server, "Databases", "shop", "Tables", "invoices") != null));
            int slow = SlowPort();
            File.WriteAllText(serversXml, ServersXml(slow));
            // Two refreshes back to back against the slow port; the server node must still appear.
            Click("listrefresh");
            Click("listrefresh");
            WaitFor(() => On(() => Node("127.0.0.1:" + slow) != null));
            Assert.NotNull(On(() => Node("127.0.0.1:" + slow, "Databases", "shop", "Tables", "invoices")));
            File.WriteAllText(serversXml, "<Servers><Server IP=\"127.0.0.1\" /></Servers>");
            Click("listrefresh");
            WaitFor(() => Errors() != "");
        }

        [Fact]
        public void SelectingAServerShowsItsServerStatus()
        {
            Start(port);
            Select(server);
            // The right tree's root reads the node name and " Detail"; the server status lies
            // below it.
            WaitFor(() => Info().StartsWith(server + " Detail\n"));
            Assert.Contains("opcounters", Info());
        }

        [Fact]
        public void SelectingADatabaseShowsItsDbStats()
        {
            Start(port);
            Select(server, "Databases", "shop");
            WaitFor(() => Info().StartsWith("shop Detail\n"));
            // 3 counts the .json files in shop: customers, orders and system.indexes.
            Assert.Contains("collections : 3", Info());
        }

        [Fact]
        public void SelectingACollectionShowsItsCollStatsOrListsWhyItIsGone()
        {
            Start(port);
            Select(server, "Databases", "shop", "Tables", "orders");
            WaitFor(() => Info().StartsWith("orders Detail\n"));
            Assert.Contains("count : 11", Info());
            // With the file gone, collstats answers ok 0 with errmsg "ns not found", and the error
            // list must hold exactly that message.
            File.Delete(Path.Combine(dbpath, "shop", "customers.json"));
            Select(server, "Databases", "shop", "Tables", "customers");
            WaitFor(() => Errors() == "ns not found");
        }

        [Fact]
        public void RightRefreshFetchesTheSelectedNodeAgainOrListsAnErrorWithNoneSelected()
        {
            Start(port);
            // Nothing is selected yet, so the refresh must list an error.
            Click("inforefresh");
            WaitFor(() => Errors() != "");
            Select(server, "Databases", "shop", "Tables", "orders");
            WaitFor(() => Info().Contains("count : 11\n"));
            Write("orders", "{ _id : 1 }");
            Click("inforefresh");
            // The trailing newline keeps "count : 11" from matching "count : 1\n", so this passes
            // only after the refetch.
            WaitFor(() => Info().Contains("count : 1\n"));
        }

        [Fact]
        public void ExpandAllAndCollapseAllOpenAndCloseEachTree()
        {
            Start(port);
            Click("listExpand");
            Assert.True(On(() => Node(server, "Databases", "shop", "Tables", "customers", "Indexes").IsExpanded));
            Click("listCollapse");
            Assert.False(On(() => Node(server).IsExpanded));
            Select(server, "Databases", "shop");
            WaitFor(() => Info().StartsWith("shop Detail\n"));
            Click("infoCollapse");
            Assert.False(On(() => Tree("info").Nodes[0].IsExpanded));
            Click("infoExpand");
            Assert.True(On(() => Tree("info").Nodes[0].IsExpanded));
        }

        [Fact]
        public void ViewLatestOneRecordShowsTheFirstRecord()
        {
            Write("empty");
            Start(port);
            RightClickThenMenu(0, server, "Databases", "shop", "Tables", "orders");
            WaitFor(() => Info() == "orders\n_id : 1");
            RightClickThenMenu(0, server, "Databases", "shop", "Tables", "customers");
            // The null phone shows as "phone : " with nothing after the colon, fields in file
            // order.
            WaitFor(() => Info() == "customers\n_id : 1\nphone : \nemail : a@x");
            RightClickThenMenu(0, server, "Databases", "shop", "Tables", "empty");
            // With no document to show, only a selected root named after the collection is
            // required.
            WaitFor(() => On(() => Tree("info").SelectedNode != null && Tree("info").SelectedNode.Text == "empty"));
        }

        [Fact]
        public void ViewLatestTenRecordsShowsTenNumberedBranches()
        {
            Start(port);
            RightClickThenMenu(1, server, "Databases", "shop", "Tables", "orders");
            WaitFor(() => Info().StartsWith("orders\n0\n_id : 1\n"));
            // Exactly ten branches, 0 to 9, although orders holds eleven documents.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), On(() => Tree("info").Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToList()));
        }

        /// <summary>
        /// Writes servers.xml with a server for each port, has the UI thread run the program's Main
        /// and waits until the left tree holds the servers.
        /// </summary>
        void Start(params int[] ports)
        {
            File.WriteAllText(serversXml, ServersXml(ports));
            mains.Add(typeof(Form1).Assembly.EntryPoint);
            // Skips disposed forms and forms without a handle, so a closed window from an earlier
            // test is never picked.
            WaitFor(() => (form = Application.OpenForms.OfType<Form1>().FirstOrDefault(f => !f.IsDisposed && f.IsHandleCreated)) != null);
            WaitFor(() => On(() => Tree("list").Nodes.Count == ports.Length));
        }

        static string ServersXml(params int[] ports)
        {
            return "<Servers>" + string.Concat(ports.Select(p => "<Server IP=\"127.0.0.1\" Port=\"" + p + "\" />")) + "</Servers>";
        }

        /// <summary>
        /// A port that hands each connection on to the stand-in server after a pause of more than a
        /// second.
        /// </summary>
        int SlowPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Connections are accepted one at a time and each pauses before the next accept,
                // so a second connection arriving during a pause waits up to three seconds.
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Thread.Sleep(1500);
                    TcpClient onward = new TcpClient("127.0.0.1", port);
                    // Two copy threads, one per direction, carry requests and replies until either
                    // side closes.
                    Pipe(client, onward);
                    Pipe(onward, client);
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Pipe(TcpClient from, TcpClient to)
        {
            new Thread(() =>
            {
                try
                {
                    // CopyTo returns when the source's stream ends; an IOException from a closed
                    // side just ends the thread.
                    from.GetStream().CopyTo(to.GetStream());
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        void RightClickThenMenu(int item, params string[] path)
        {
            Select(path);
            WaitFor(() => Info().StartsWith(path.Last() + " Detail\n"));
            Do(() =>
            {
                Rectangle bounds = Node(path).Bounds;
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0);
                // OnMouseDown is protected, so reflection calls it with a right-button press 2
                // pixels inside the node's bounds.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tree("list"), new object[] { click });
                // The private tablemenu field is read by reflection, and the item is clicked
                // without the menu being shown.
                ContextMenuStrip menu = (ContextMenuStrip)typeof(Form1).GetField("tablemenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                menu.Items[item].PerformClick();
            });
        }

        void Write(string collection, params string[] lines)
        {
            // One document per line in shop/collection.json; no lines leave an empty file, an
            // empty collection.
            File.WriteAllLines(Path.Combine(dbpath, "shop", collection + ".json"), lines);
        }

        void Click(string button)
        {
            Do(() => ((Button)form.Controls[button]).PerformClick());
        }

        void Select(params string[] path)
        {
            Do(() => Tree("list").SelectedNode = Node(path));
        }

        TreeView Tree(string name)
        {
            return (TreeView)form.Controls[name];
        }

        /// <summary>
        /// The left tree's node at the path of names, or null.
        /// </summary>
        TreeNode Node(params string[] path)
        {
            TreeNode node = null;
            TreeNodeCollection nodes = Tree("list").Nodes;
            foreach (string name in path)
            {
                // Find with false searches only this level and matches the node's Name, not its
                // Text; the first match wins.
                node = nodes.Find(name, false).FirstOrDefault();
                if (node == null)
                {
                    return null;
                }
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>
        /// The right tree's texts, depth first, a line each.
        /// </summary>
        string Info()
        {
            return On(() => string.Join("\n", Flatten(Tree("info").Nodes).Select(n => n.Text)));
        }

        static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        string Errors()
        {
            return On(() => string.Join("\n", ((ListBox)form.Controls["error"]).Items.Cast<object>()));
        }

        T On<T>(Func<T> read)
        {
            // Invoke runs read on the UI thread and blocks until it returns, handing back its
            // result as object.
            return (T)form.Invoke(read);
        }

        void Do(Action action)
        {
            form.Invoke(action);
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms; after 20 seconds the Assert fails the test.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting.");
                Thread.Sleep(100);
            }
        }

        static int FreePort()
        {
            // The listener is stopped before returning, so nothing listens on the port until
            // something binds it again.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
