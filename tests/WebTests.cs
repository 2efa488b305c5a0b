/*
 * Tests the SystemFunction helpers for request data, control lookup, URL checks, InfoPath form
 * output and image resizing. The request tests run inside an ASP.NET application domain created by
 * ApplicationHost. There, PageHost installs a fake HttpContext built from PageRequest and returns
 * the helper results as strings across the domain boundary. The connection test serves two answers
 * from a local HttpListener on a free port. The other tests use in-memory controls, a temp file
 * and bitmaps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    /// <summary>A request as the web server hands it to a page.</summary>
    public class PageRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// The value given as the X-Forwarded-For header and the socket's remote address; a null
        /// forwardedFor means the request has no such header.
        /// </summary>
        private string _forwardedFor, _remote;

        /// <summary>
        /// Asks for page default.aspx with an empty query, and writes the response into a
        /// StringWriter that nothing reads.
        /// </summary>
        public PageRequest(string forwardedFor, string remote)
            : base("default.aspx", "", new StringWriter())
        {
            _forwardedFor = forwardedFor;
            _remote = remote;
        }

        /// <summary>
        /// Fixed host name; the URLs the test expects are built from it.
        /// </summary>
        public override string GetServerName() { return "web.example.test"; }
        public override string GetRemoteAddress() { return _remote; }
        public override string[][] GetUnknownRequestHeaders()
        {
            // Each inner array is a name/value pair; with no forwarded value the request has no
            // unknown headers at all.
            return _forwardedFor == null ? new string[0][] : new[] { new[] { "X-Forwarded-For", _forwardedFor } };
        }
        public override string GetUnknownRequestHeader(string name)
        {
            return name == "X-Forwarded-For" ? _forwardedFor : null;
        }
    }

    /// <summary>A page of the web application that ApplicationHost starts in a domain of its own.</summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// HttpContext.Current must be set first so the SystemFunction helpers read this fake
        /// request. The five results come back in a fixed order, and the test reads them by index.
        /// </summary>
        public string[] Serve(string forwardedFor, string remote, string url)
        {
            HttpContext.Current = new HttpContext(new PageRequest(forwardedFor, remote));
            return new[] { SystemFunction.BrowsingIP, SystemFunction.IsLocalMachine.ToString(), SystemFunction.RequestHeader(),
                SystemFunction.ImageUrlHeader, SystemFunction.URLFileExists(url).ToString() };
        }

        /// <summary>Starts the site /shop in a new folder holding here.aspx and the assemblies in bin/.</summary>
        public static PageHost Start()
        {
            // A new GUID folder each run, because File.Copy without overwrite throws if the target
            // exists.
            string site = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            // The hosted domain loads types from the site's bin folder, so these assemblies must
            // be copied there.
            foreach (Type t in new[] { typeof(PageHost), typeof(SystemFunction), typeof(CompressDataSet.DataSetSurrogate) })
                File.Copy(t.Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(t.Assembly.Location)));
            // An empty page is enough for URLFileExists("here.aspx") to find a real file under the
            // site root.
            File.WriteAllText(Path.Combine(site, "here.aspx"), "");
            // Because PageHost is a MarshalByRefObject, the caller gets a proxy, and each Serve
            // call runs in the new domain.
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/shop", site);
        }
    }

    public class WebTests
    {
        /// <summary>
        /// Puts the button in a different naming scope, so GetControl must search inside child
        /// containers to find it.
        /// </summary>
        private class NamingPanel : Panel, INamingContainer
        {
        }

        [Fact]
        public void RequestHelpersReadTheCurrentRequest()
        {
            PageHost page = PageHost.Start();
            Assert.Equal(new[] { "10.0.0.7", "False", "http://web.example.test/shop/",
                "http://web.example.test/shop/Control/GioImage.aspx?id=", "True" }, page.Serve("10.0.0.7", "192.0.2.9", "here.aspx"));
            // Without the header, BrowsingIP falls back to the remote address, and gone.aspx is
            // not found.
            string[] direct = page.Serve(null, "10.1.2.3", "gone.aspx");
            Assert.Equal("10.1.2.3", direct[0]);
            Assert.Equal("True", direct[1]);
            Assert.Equal("False", direct[4]);
            Assert.Equal("True", page.Serve("192.0.2.7", "203.0.113.100", "")[1]);
            // Run from the test's own domain rather than the hosted site, the same file is
            // expected not to be found.
            Assert.False(SystemFunction.URLFileExists("here.aspx"));
        }

        [Fact]
        public void GetControlSearchesInsideNamingContainers()
        {
            Control root = new Control();
            NamingPanel panel = new NamingPanel { ID = "panel" };
            Button button = new Button { ID = "btnSave" };
            root.Controls.Add(new Label { ID = "lbl" });
            root.Controls.Add(panel);
            panel.Controls.Add(button);
            Assert.Same(button, SystemFunction.GetControl(root, "btnSave"));
            Assert.Null(SystemFunction.GetControl(root, "none"));
        }

        [Fact]
        public void IsConnectedAnswersForOkErrorsAndBadUrls()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped so HttpListener can bind
            // to it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread server = new Thread(() =>
            {
                // Serves exactly two requests, /ok and /missing; the bad URL never reaches the
                // server, so the loop ends.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext c = listener.GetContext();
                    c.Response.StatusCode = c.Request.Url.AbsolutePath == "/ok" ? 200 : 404;
                    c.Response.Close();
                }
            });
            server.Start();
            string message = null;
            Assert.True(SystemFunction.IsConnected("http://127.0.0.1:" + port + "/ok", ref message));
            Assert.False(SystemFunction.IsConnected("http://127.0.0.1:" + port + "/missing", ref message));
            // On failure the message carries the HTTP status.
            Assert.Contains("404", message);
            message = null;
            Assert.False(SystemFunction.IsConnected("not a url", ref message));
            Assert.NotNull(message);
            // Waits at most 5 seconds for the server thread to finish.
            server.Join(5000);
            listener.Close();
        }

        [Fact]
        public void OutputInfopathXmlSetsTheSolutionVersionAndFields()
        {
            string form = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(form, "<?xml version=\"1.0\"?><?mso-infoPathSolution solutionVersion=\"1.0\" href=\"old.xsn\"?>"
                + "<my:form xmlns:my=\"http://example.test/my\"><my:name/><my:city>Oslo</my:city></my:form>");
            Hashtable ns = new Hashtable { { "my", "http://example.test/my" } };
            // Keys are XPath paths resolved with the prefix map in ns; the second matches no node,
            // and output is still expected.
            Hashtable fields = new Hashtable { { "/my:form/my:name", "Ann" }, { "/my:form/my:none", "x" } };
            MemoryStream output = new MemoryStream();
            SystemFunction.OutputInfopathXML(form, "2.0.0.5", "http://web.example.test/form.xsn", ns, fields, output);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(System.Text.Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
            // The whole processing-instruction value is rewritten, including the double space.
            Assert.Equal("solutionVersion=\"2.0.0.5\"  productVersion=\"11.0.6565\" PIVersion=\"1.0.0.0\" href=\"http://web.example.test/form.xsn\"",
                doc.SelectSingleNode("/processing-instruction('mso-infoPathSolution')").Value);
            Assert.Equal("Ann", doc.DocumentElement.FirstChild.InnerText);
            // Fields not in the table keep their original text.
            Assert.Equal("Oslo", doc.DocumentElement.LastChild.InnerText);
        }

        [Fact]
        public void ResizeImageFitsAndCentresThePicture()
        {
            Bitmap source = new Bitmap(200, 100);
            using (Graphics g = Graphics.FromImage(source))
                g.Clear(Color.Red);
            // A 2:1 picture fits 50x50 as 50x25 and is centred vertically with about 12.5 px above
            // it. So row 2 is transparent and the centre is red.
            Bitmap thumb = SystemFunction.ResizeImage(source, 50, 50);
            Assert.Equal(new Size(50, 50), thumb.Size);
            Assert.Equal(0, thumb.GetPixel(25, 2).A);
            Assert.Equal(Color.Red.ToArgb(), thumb.GetPixel(25, 25).ToArgb());
            // A 0x0 target returns the picture at its original size.
            Assert.Equal(new Size(200, 100), SystemFunction.ResizeImage(source, 0, 0).Size);
        }

        [Fact]
        public void GetNewSizeKeepsTheAspectRatio()
        {
            // The first two arguments are the bounding box and the last two the picture size. A
            // 50x40 picture already fits and keeps its size. A 400x200 picture is scaled by
            // min(100/400, 100/200) = 0.25 to 100x50.
            Assert.Equal(new Size(50, 40), SystemFunction.GetNewSize(100, 100, 50, 40));
            Assert.Equal(new Size(100, 50), SystemFunction.GetNewSize(100, 100, 400, 200));
            Assert.Equal(new Size(50, 100), SystemFunction.GetNewSize(100, 100, 200, 400));
        }
    }
}
