/*
 * Checks the server itself: plain HTTP serving and 404s, the WebSocket handshake and frames of
 * each length form, how a path picks its document, and error reports from the page. Most tests go
 * through Service on port 8080; the error test builds its own server on 8081, with a handler that
 * subscribes to each new document's Error event.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using Scot;
using WebService;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        [Fact]
        public void ServiceServesPagesImagesAnd404UntilStopped()
        {
            using (new Service())
            {
                // /Mouse.png and /mouse.png both return the image, so file names are matched
                // regardless of case.
                Assert.Contains("<table id=\"grid1\">", Page.Get("/"));
                Assert.Contains("<h1 id=\"Hello\">", Page.Get("/Hello.htm"));
                Assert.Contains("Content-Type: image/png\r\n", Page.Get("/Mouse.png"));
                Assert.Contains("\r\n\r\n\u0089PNG", Page.Get("/mouse.png"));
                Assert.StartsWith("HTTP/1.1 404", Page.Get("/nothing.htm"));
            }
            // After Dispose nothing listens on 8080, so the connection is refused.
            Assert.Throws<SocketException>(() => new TcpClient("localhost", 8080));
        }

        [Theory]
        [InlineData(5)]
        [InlineData(300)]
        [InlineData(70000)]
        public void FramesOfEachLengthPassBothWays(int length)
        {
            using (new Service())
            using (Page page = new Page("/Hello"))
            {
                // The expected value is the one derived from Page's fixed key.
                Assert.Contains("\r\nSec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=\r\n", page.Handshake);
                // Hello writes Display's text back with the grid's child count after it
                string text = new string('x', length);
                page.Answer = query => query.EndsWith(".length") ? "2" : text;
                Assert.EndsWith("document.getElementById(\"Display\").textContent=\"" + text + "2\"\n",
                    page.Until("textContent=\"x"));
            }
        }

        [Fact]
        public void HandlersDocumentWinsElseTheClassOfThatNameInAnyCase()
        {
            // Service1's handler supplies First for /Hello; other paths fall back to the class of
            // that name in any case, and an unknown name gets a close frame, so Next returns null.
            using (new Service())
            {
                using (Page hello = new Page("/Hello"))
                    Assert.Equal("document.getElementById(\"Hello\").style.fontSize=\"90px\"", hello.Next());
                using (Page graphic = new Page("/gRAPHIC"))
                    Assert.Contains(".shadowBlur=20", graphic.Next());
                using (Page none = new Page("/Nothing"))
                    Assert.Null(none.Next());
            }
        }

        [Fact]
        public void ScriptErrorOfThePageRaisesError()
        {
            BlockingCollection<ErrorEventArgs> errors = new BlockingCollection<ErrorEventArgs>();
            WebSocketServer server = new WebSocketServer(8081);
            server.CreateDocument += (sender, e) =>
            {
                e.Document = new Graphic();
                e.Document.Error += (document, error) => errors.Add(error);
            };
            using (Page page = new Page("/Graphic", 8081))
            {
                // The r and s prefixes report runtime and syntax errors; Take blocks until each
                // one reaches the handler, in the order sent.
                page.Send("rpaper is not defined");
                page.Send("sUnexpected token ')'");
                ErrorEventArgs runtime = errors.Take(), syntax = errors.Take();
                Assert.Equal("paper is not defined", runtime.Message);
                Assert.True(runtime.Runtime);
                Assert.Equal("Unexpected token ')'", syntax.Message);
                Assert.False(syntax.Runtime);
            }
            server.Close();
        }
    }
}
