/*
 * Serves pages and WebSocket sessions over raw TCP. The server accepts clients one after another
 * and gives each a Connection, which reads asynchronously into a byte list. Until the upgrade the
 * connection waits for a full HTTP request. A plain GET is answered from scot.js or the web
 * directories and the connection closes; otherwise it completes the WebSocket handshake and starts
 * the Document that Create finds for the path. After that it decodes frames and hands each
 * complete text message to the document, while Send frames the document's outgoing text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Scot
{
    /// <summary>
    /// A small web server: a plain GET is answered from the web directories, a WebSocket
    /// request starts the Document named by its path.
    /// </summary>
    public class WebSocketServer
    {
        public readonly List<ResourseWebDirectory> WebDirectories = new List<ResourseWebDirectory>();
        public event EventHandler<CreateDocumentEventArgs> CreateDocument;

        TcpListener listener;
        internal readonly List<Connection> Connections = new List<Connection>();

        public WebSocketServer(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            listener.BeginAcceptTcpClient(Accept, null);
        }

        void Accept(IAsyncResult result)
        {
            TcpClient client;
            try
            {
                client = listener.EndAcceptTcpClient(result);
                // The next accept is armed before this client is handled; once the listener has
                // stopped, EndAcceptTcpClient throws and the chain ends.
                listener.BeginAcceptTcpClient(Accept, null);
            }
            catch (Exception)
            {
                return; // closed
            }
            Connection connection = new Connection(this, client);
            lock (Connections)
                Connections.Add(connection);
            connection.Read();
        }

        /// <summary>
        /// Stops listening and closes every open connection.
        /// </summary>
        public void Close()
        {
            listener.Stop();
            Connection[] open;
            lock (Connections)
                open = Connections.ToArray();
            foreach (Connection connection in open)
                connection.Close();
        }

        // the answer to a plain GET: status line, headers and body
        internal byte[] Get(string name)
        {
            string type = "text/html; charset=utf-8";
            byte[] body = null;
            if (string.Compare(name, "scot.js", true) == 0)
            {
                type = "text/javascript; charset=utf-8";
                MemoryStream script = new MemoryStream();
                // scot.js, in any letter case, comes from a resource embedded in this assembly and
                // is never looked up in the directories.
                Assembly.GetExecutingAssembly().GetManifestResourceStream("scot.js").CopyTo(script);
                body = script.ToArray();
            }
            else
                foreach (ResourseWebDirectory directory in WebDirectories)
                    if (body == null)
                        body = directory.Get(Path.GetFileNameWithoutExtension(name), out type);
            string status = body == null ? "404 Not Found" : "200 OK";
            body = body ?? Encoding.UTF8.GetBytes(status);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type +
                "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            byte[] answer = new byte[head.Length + body.Length];
            head.CopyTo(answer, 0);
            body.CopyTo(answer, head.Length);
            return answer;
        }

        // the document for a page: the handler's, else the Document subclass of that name
        internal Document Create(string className)
        {
            CreateDocumentEventArgs e = new CreateDocumentEventArgs(className);
            if (CreateDocument != null)
                CreateDocument(this, e);
            if (e.Document != null)
                return e.Document;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException error)
                {
                    // Types that failed to load are null in this array, hence the null check
                    // below.
                    types = error.Types;
                }
                foreach (Type type in types)
                    if (type != null && type.IsSubclassOf(typeof(Document)) && !type.IsAbstract &&
                        string.Compare(type.Name, className, true) == 0)
                        return (Document) Activator.CreateInstance(type, true);
            }
            return null;
        }
    }

    /// <summary>
    /// One client socket: first an HTTP request, then, after a WebSocket handshake, frames.
    /// </summary>
    internal class Connection
    {
        WebSocketServer server;
        TcpClient client;
        TcpBuffer buffer;
        List<byte> data = new List<byte>();    // received and not yet handled
        List<byte> message = new List<byte>(); // text of a fragmented message
        Document document;
        bool upgraded;

        internal Connection(WebSocketServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            buffer = new TcpBuffer(client.GetStream());
        }

        internal void Read()
        {
            try
            {
                buffer.Stream.BeginRead(buffer.Buffer, 0, buffer.Buffer.Length, Received, null);
            }
            catch (Exception)
            {
                Close();
            }
        }

        void Received(IAsyncResult result)
        {
            try
            {
                int count = buffer.Stream.EndRead(result);
                // A read of zero bytes means the peer has closed its side.
                if (count == 0)
                {
                    Close();
                    return;
                }
                for (int i = 0; i < count; i++)
                    data.Add(buffer.Buffer[i]);
                // The next read is armed only while the handler returns true; false means the
                // connection has already been closed.
                if (upgraded ? Frames() : Request())
                    Read();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Close();
            }
        }

        // handles the HTTP request once it is complete; false when the connection ends
        bool Request()
        {
            string text = Encoding.ASCII.GetString(data.ToArray());
            int end = text.IndexOf("\r\n\r\n");
            if (end < 0)
                return true;
            // Only the header bytes are removed; any bytes after the blank line, such as an early
            // frame, stay in data for Frames.
            data.RemoveRange(0, end + 4);
            string[] lines = text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
            NameValueCollection headers = new NameValueCollection();
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            // For "GET /game?a=1 HTTP/1.1" url is {"/game", "a=1"} and name becomes "game"; a path
            // of "/" gives "index".
            string[] url = lines[0].Split(' ')[1].Split(new[] { '?' }, 2);
            string name = Uri.UnescapeDataString(url[0].TrimStart('/'));
            if (name == "")
                name = "index";
            if (string.Compare(headers["Upgrade"], "websocket", true) != 0)
            {
                byte[] answer = server.Get(name);
                buffer.Stream.Write(answer, 0, answer.Length);
                Close();
                return false;
            }
            // The accept value is the base64 SHA-1 of the client's key joined to the fixed GUID of
            // the WebSocket protocol.
            string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(
                headers["Sec-WebSocket-Key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            byte[] handshake = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\n" +
                "Connection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            buffer.Stream.Write(handshake, 0, handshake.Length);
            // The handshake is written before the document is looked up, so an unknown page gets a
            // 101 and then a close frame.
            upgraded = true;
            document = server.Create(name);
            if (document == null)
            {
                Close();
                return false;
            }
            NameValueCollection parameters = new NameValueCollection();
            // A query of "a=1&b=x+y&c" gives a = "1", b = "x y" and c = "".
            if (url.Length > 1)
                foreach (string pair in url[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    parameters[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : "";
                }
            document.Start(this, parameters);
            // Handles any frames that arrived with the request; otherwise they would wait until
            // some later read brought more bytes.
            return Frames();
        }

        static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        // handles each complete frame; false when the connection ends
        bool Frames()
        {
            while (data.Count >= 2)
            {
                // For a second byte of 0xFE the mask bit is set and 126 means a 2-byte length
                // follows; bytes 0x01 0x00 give 256, at is 4, and the payload starts at 8, after
                // the 4-byte mask.
                long length = data[1] & 127;
                int at = 2;
                if (length == 126)
                    at = 4;
                else if (length == 127)
                    at = 10;
                // When there are too few bytes for the header or the payload, data is left
                // untouched until the next read adds more.
                if (data.Count < at)
                    return true;
                if (at > 2)
                    length = 0;
                for (int i = 2; i < at; i++)
                    length = length << 8 | data[i];
                bool masked = (data[1] & 128) != 0;
                int start = at + (masked ? 4 : 0);
                if (data.Count < start + length)
                    return true;
                for (int i = 0; i < length; i++)
                    message.Add((byte) (data[start + i] ^ (masked ? data[at + i % 4] : 0)));
                int opcode = data[0] & 15;
                bool last = (data[0] & 128) != 0;
                data.RemoveRange(0, start + (int) length);
                // Opcode 8 is a close frame; this side answers with its own close and stops
                // reading.
                if (opcode == 8)
                {
                    Close();
                    return false;
                }
                if (last)
                {
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.Clear();
                    // Only text (1) and continuation (0) messages reach the document; other
                    // opcodes, such as ping, are dropped after their payload has been read.
                    if (opcode == 1 || opcode == 0)
                        document.Received(text);
                }
            }
            return true;
        }

        /// <summary>
        /// Sends a text frame; a connection that has closed drops it.
        /// </summary>
        internal void Send(string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            // 0x81 sets the final bit and the text opcode; frames from this side are never masked.
            List<byte> frame = new List<byte> { 0x81 };
            if (payload.Length < 126)
                frame.Add((byte) payload.Length);
            else if (payload.Length < 65536)
                frame.AddRange(new byte[] { 126, (byte) (payload.Length >> 8), (byte) payload.Length });
            else
            {
                frame.Add(127);
                for (int i = 7; i >= 0; i--)
                    frame.Add((byte) ((long) payload.Length >> 8 * i));
            }
            frame.AddRange(payload);
            Write(frame.ToArray());
        }

        void Write(byte[] bytes)
        {
            try
            {
                // The lock keeps frames written from different threads from interleaving; a failed
                // write is dropped silently.
                lock (this)
                    buffer.Stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
            }
        }

        internal void Close()
        {
            lock (server.Connections)
                if (!server.Connections.Remove(this))
                    return;
            if (upgraded)
                Write(new byte[] { 0x88, 0 });
            buffer.Dispose();
            client.Close();
            if (document != null)
                document.Closed();
        }
    }
}
