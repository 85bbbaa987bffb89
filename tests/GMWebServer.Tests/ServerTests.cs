/*
 * Runs a live yyWebServer on a free loopback port over a temporary web root and drives it with raw
 * TCP requests, checking GET and HEAD, 404 replies, the allow list and DecodeCIDR. The fixture,
 * the tests and the server share Program's static fields, so parallel runs are turned off for the
 * assembly. Replies use bare \n line ends, and log rows are read back from the form after the
 * message queue is drained.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using GMWebServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GMWebServer.Tests
{
    /// <summary>
    /// Starts yyWebServer on loopback as Program.Main joins it, once for all the tests below.
    /// </summary>
    public class ServerFixture
    {
        public yyWebServer Server;
        public byte[] Big;

        public ServerFixture()
        {
            // Each run gets a fresh folder, with root one level down so a file can be placed just
            // outside it.
            Program.WebRoot = Path.Combine(Path.GetTempPath(), "gmws-" + Guid.NewGuid().ToString("N"), "root");
            Directory.CreateDirectory(Program.WebRoot);
            File.WriteAllText(Path.Combine(Program.WebRoot, "index.html"), "<html>hello</html>");
            // Two full packets plus 123 bytes make the reply end in a partial packet; seed 1 keeps
            // the content the same on every run.
            Big = new byte[yyWebServer.PacketSize * 2 + 123];
            new Random(1).NextBytes(Big);
            File.WriteAllBytes(Path.Combine(Program.WebRoot, "big.bin"), Big);

            // Binding port 0 lets the OS pick a free port, which is released again for the server
            // to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Program.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Program.Form = new ServerForm();
            Program.MessageManager = new ThreadPacketManager();
            Server = new yyWebServer();
            // The tests expect an empty list to admit every client.
            Server.GenerateCIDRList("", true);
            Server.DoServer();
        }
    }

    public class ServerTests : IClassFixture<ServerFixture>
    {
        private ServerFixture fixture;

        public ServerTests(ServerFixture _fixture)
        {
            fixture = _fixture;
        }

        /// <summary>
        /// Sends _request from _from and reads until the server closes; a refused client reads nothing.
        /// </summary>
        private static byte[] Send(string _request, string _from = "127.0.0.1")
        {
            // Connections refused while the server starts are retried every 100 ms; on the 51st
            // failure the filter lets the exception escape.
            for (int attempt = 0; ; attempt++)
            {
                MemoryStream reply = new MemoryStream();
                try
                {
                    // Binding the local end to _from makes the request arrive from that loopback
                    // address, such as 127.0.0.2.
                    using (TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Parse(_from), 0)))
                    {
                        client.Connect(IPAddress.Loopback, Program.Port);
                        NetworkStream stream = client.GetStream();
                        byte[] bytes = Encoding.ASCII.GetBytes(_request);
                        stream.Write(bytes, 0, bytes.Length);
                        // CopyTo returns only once the server closes the connection.
                        stream.CopyTo(reply);
                    }
                    return reply.ToArray();
                }
                catch (SocketException) when (attempt < 50)
                {
                    System.Threading.Thread.Sleep(100);
                }
                catch (IOException)
                {
                    // A reset, as when a refused client is dropped, keeps whatever had arrived,
                    // which may be nothing.
                    return reply.ToArray();
                }
            }
        }

        private static string Header(byte[] _reply)
        {
            string text = Encoding.ASCII.GetString(_reply);
            // Headers end at the first bare \n\n; when there is none, the whole reply is returned.
            int end = text.IndexOf("\n\n");
            return end < 0 ? text : text.Substring(0, end);
        }

        private static string[] LogRow(string _ip, string _text)
        {
            // Queued messages are drained into the grid first. Rows pile up across all tests, so
            // the last match is taken, or null if none matches.
            Program.MessageManager.ProcessList();
            return Program.Form.LogWindow.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray())
                .LastOrDefault(r => r[0] == _ip && r[1] == _text);
        }

        [Fact]
        public void GetServesIndexAndLargeFile()
        {
            // The query string is ignored and / serves index.html, whose body follows the blank
            // line.
            byte[] index = Send("GET /?x=1 HTTP/1.1\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 200 OK", Header(index));
            Assert.Contains("Content-Type: text/html", Header(index));
            Assert.EndsWith("\n\n<html>hello</html>", Encoding.ASCII.GetString(index));

            // %2E must decode to a dot, while the log row keeps the path as it was sent.
            byte[] big = Send("GET /big%2Ebin HTTP/1.1\r\n\r\n");
            string header = Header(big);
            Assert.Contains("Content-Length: " + fixture.Big.Length, header);
            Assert.Contains("Content-Range: bytes 0-" + (fixture.Big.Length - 1) + "/" + fixture.Big.Length, header);
            // Skipping the header and its two \n bytes leaves exactly the file.
            Assert.Equal(fixture.Big, big.Skip(header.Length + 2).ToArray());
            Assert.Equal("100%", LogRow("127.0.0.1", "/big%2Ebin")[2]);
        }

        [Fact]
        public void HeadSendsHeadersOnly()
        {
            string get = Header(Send("GET /big.bin HTTP/1.1\r\n\r\n"));
            byte[] head = Send("HEAD /big.bin HTTP/1.1\r\n\r\n");
            // HEAD gives GET's headers and the blank line, with no body.
            Assert.Equal(get + "\n\n", Encoding.ASCII.GetString(head));
        }

        [Fact]
        public void MissingFileAndPathOutsideRootAnswer404()
        {
            string missing = Encoding.UTF8.GetString(Send("GET /missing<.html HTTP/1.1\r\n\r\n"));
            Assert.StartsWith("HTTP/1.1 404 Not Found", missing);
            // The < comes back escaped in the page, but the log shows the raw path.
            Assert.Contains("/missing&lt;.html", missing);
            Assert.NotNull(LogRow("127.0.0.1", "ERROR: /missing<.html"));

            // The file sits beside root, and its full path begins with the WebRoot string, so only
            // a check on whole path segments turns it away.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(Program.WebRoot), "root-outside.txt"), "secret");
            string outside = Encoding.UTF8.GetString(Send("GET /../root-outside.txt HTTP/1.1\r\n\r\n"));
            Assert.StartsWith("HTTP/1.1 404 Not Found", outside);
            Assert.DoesNotContain("secret", outside);
            Assert.StartsWith("HTTP/1.1 404 Not Found", Encoding.UTF8.GetString(Send("HEAD /../root-outside.txt HTTP/1.1\r\n\r\n")));
        }

        [Fact]
        public void AllowListRefusesClientsOutsideIt()
        {
            try
            {
                fixture.Server.GenerateCIDRList("10.0.0.0/8;\n127.0.0.3/32", true);
                Assert.Empty(Send("GET / HTTP/1.1\r\n\r\n", "127.0.0.2"));
                Assert.NotNull(LogRow("127.0.0.2", "Connection refused"));
                Assert.StartsWith("HTTP/1.1 200 OK", Header(Send("GET / HTTP/1.1\r\n\r\n")));

                fixture.Server.GenerateCIDRList("127.0.0.0/24", true);
                Assert.StartsWith("HTTP/1.1 200 OK", Header(Send("GET / HTTP/1.1\r\n\r\n", "127.0.0.2")));
            }
            finally
            {
                // Restores the empty list so later tests are not refused.
                fixture.Server.GenerateCIDRList("", true);
            }
        }

        [Fact]
        public void DecodeCIDRRules()
        {
            uint ip, mask;
            Assert.True(fixture.Server.DecodeCIDR("10.1.2.3/12", false, out ip, out mask));
            Assert.Equal(0x0A010203u, ip);
            Assert.Equal(0xFFF00000u, mask);

            Assert.True(fixture.Server.DecodeCIDR("192.168.0.7", false, out ip, out mask));
            Assert.Equal(0xC0A80007u, ip);
            Assert.Equal(0xFFFFFFFFu, mask);

            // An octet over 255, a non-numeric prefix and plain text each return false.
            Assert.False(fixture.Server.DecodeCIDR("256.1.1.1/8", false, out ip, out mask));
            Assert.False(fixture.Server.DecodeCIDR("10.1.2.3/x", false, out ip, out mask));
            Assert.False(fixture.Server.DecodeCIDR("example", false, out ip, out mask));
        }
    }
}
