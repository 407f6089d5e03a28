/*
 * Drives two forms end to end. One checks the background dialog loading and saving the image path.
 * The other checks the toolbar speed item's text against a local HTTP server, a closed port and an
 * empty URL.
 */
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SignIn.Tests
{
    public class FormTests
    {
        [Fact]
        public void FullBgShowsThePathAndSavesItIntoAppConfig()
        {
            TestHost.WriteAppConfig();
            string image = Path.Combine(Path.GetTempPath(), "signin-bg.png");
            using (Bitmap bitmap = new Bitmap(8, 8))
            {
                bitmap.Save(image);
            }
            // The dialog is expected to read this on load, filling tbxPath and loading the image
            // into picbBG.
            Config.FullBackGround = image;

            using (FullBg form = new FullBg())
            {
                form.Show();
                TextBox path = (TextBox)form.Controls["tbxPath"];
                Assert.Equal(image, path.Text);
                Assert.NotNull(((PictureBox)form.Controls["picbBG"]).Image);

                // Spaces around the path should be trimmed before it is saved.
                path.Text = "  /tmp/new-bg.jpg ";
                ((Button)form.Controls["btnSave"]).PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal("/tmp/new-bg.jpg", Config.FullBackGround);
            XmlDocument doc = new XmlDocument();
            doc.Load(TestHost.AppConfigFile);
            Assert.Equal("/tmp/new-bg.jpg", doc.SelectSingleNode("/configuration/appSettings/add[@key='FullBackGround']/@value").Value);
            // ~app.config beside the program is expected to hold the same text as the saved app
            // config.
            Assert.Equal(File.ReadAllText(TestHost.AppConfigFile), File.ReadAllText(Path.Combine(Application.StartupPath, "~app.config")));
        }

        [Fact]
        public void UrlSpeedShowsTheAnswerTimeOrTheFailure()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            // Binding to port 0 and then stopping finds a free port for the HttpListener prefix.
            free.Stop();

            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // Only one request is served, so later rounds of the five-second timer would find no
            // one answering.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // 任何 HTTP 应答都算，错误状态也是
                    HttpListenerContext context = server.GetContext();
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // 没有请求就停止了
                }
            });
            Assert.Matches("^[0-9]+ ms$", ShowSpeed(url));
            server.Close();

            // After Close the port refuses connections, so the request fails with no response.
            Assert.Equal("无法连接", ShowSpeed(url));
            Assert.Equal("无法连接", ShowSpeed(""));
        }

        /// <summary>
        /// 把 ToolStripUrlSpeed 放在工具栏上显示，返回它测得的文字
        /// </summary>
        private static string ShowSpeed(string serviceUrl)
        {
            // This is set before Show because the first measurement starts when the handle is
            // created. The setter appends the service path, which the listener's / prefix still
            // matches.
            Config.ServiceUrl = serviceUrl;
            using (Form form = new Form())
            {
                ToolStrip toolStrip = new ToolStrip();
                ToolStripUrlSpeed speed = new ToolStripUrlSpeed();
                toolStrip.Items.Add(speed);
                form.Controls.Add(toolStrip);
                form.Show();
                // Waits until the text is non-empty, that is, until the first result is posted.
                Assert.True(TestHost.WaitFor(() => speed.UrlSpeedControl.Text != ""));
                return speed.UrlSpeedControl.Text;
            }
        }
    }
}
