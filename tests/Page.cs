/*
 * Plays a browser page against the server over a raw TCP socket: the constructor does the
 * WebSocket upgrade, Send writes masked text frames and Next reads the server's unmasked ones.
 * Server messages starting with x are statements and are returned; any other message is a query,
 * answered at once with Answer's value. Get makes a plain HTTP request instead. Service starts and
 * stops Service1 on the fixed port that every test shares, which is why the assembly runs its
 * tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using WebService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Stands in the place of a browser page: the handshake, masked frames, answers to queries.
    class Page : IDisposable
    {
        TcpClient client;
        NetworkStream stream;
        public string Handshake = "";
        public Func<string, string> Answer = expression => "";

        public Page(string path, int port = 8080)
        {
            client = new TcpClient("localhost", port);
            stream = client.GetStream();
            // A stalled server makes reads throw after ten seconds instead of hanging the test.
            stream.ReadTimeout = 10000;
            byte[] request = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: localhost\r\n" +
                "Upgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n" +
                "Sec-WebSocket-Version: 13\r\n\r\n");
            stream.Write(request, 0, request.Length);
            // Reads byte by byte so that nothing past the blank line, such as the first frame, is
            // taken into Handshake.
            while (!Handshake.EndsWith("\r\n\r\n"))
                Handshake += (char) stream.ReadByte();
        }

        public void Send(string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text), mask = { 7, 1, 200, 33 };
            List<byte> frame = new List<byte> { 0x81 };
            // Length forms: a length under 126 goes in the second byte beside the mask bit; 300
            // becomes 254, 1, 44, that is the 126 marker and then 16 bits big-endian; 70000 takes
            // the 127 marker and eight big-endian bytes.
            if (payload.Length < 126)
                frame.Add((byte) (128 | payload.Length));
            else if (payload.Length < 65536)
                frame.AddRange(new byte[] { 128 | 126, (byte) (payload.Length >> 8), (byte) payload.Length });
            else
            {
                frame.Add(128 | 127);
                for (int i = 7; i >= 0; i--)
                    frame.Add((byte) ((long) payload.Length >> 8 * i));
            }
            frame.AddRange(mask);
            for (int i = 0; i < payload.Length; i++)
                frame.Add((byte) (payload[i] ^ mask[i % 4]));
            stream.Write(frame.ToArray(), 0, frame.Count);
        }

        // the next statement of the server; queries on the way get Answer's value
        public string Next()
        {
            while (true)
            {
                byte[] head = Read(2);
                // Server frames are unmasked, so no mask key follows; 126 or 127 here means that a
                // 2- or 8-byte length follows.
                long length = head[1] & 127;
                if (length >= 126)
                {
                    byte[] extended = Read(length == 126 ? 2 : 8);
                    length = 0;
                    foreach (byte b in extended)
                        length = length << 8 | b;
                }
                string message = Encoding.UTF8.GetString(Read((int) length));
                // Opcode 8 is close; its payload has already been consumed above.
                if ((head[0] & 15) == 8)
                    return null;
                int colon = message.IndexOf(':');
                if (message[0] == 'x')
                    return message.Substring(colon + 1);
                string answer = Answer(message.Substring(colon + 1));
                // The id is the text between the first character and the first colon, so a query
                // c12:expr is answered a12:value, or a12 alone if Answer returns null.
                Send("a" + message.Substring(1, colon - 1) + (answer == null ? "" : ":" + answer));
            }
        }

        // the statements up to the first that holds part, one a line, with \r\n decoded
        public string Until(string part)
        {
            StringBuilder statements = new StringBuilder();
            string statement;
            do
                statements.Append(statement = Next()).Append('\n');
            while (!statement.Contains(part));
            return statements.ToString().Replace("\\u000d\\u000a", "\r\n");
        }

        byte[] Read(int count)
        {
            byte[] data = new byte[count];
            // Read may return fewer bytes than asked, so it loops; a closed connection throws
            // instead of returning a short array.
            for (int at = 0; at < count; )
            {
                int read = stream.Read(data, at, count - at);
                if (read == 0)
                    throw new EndOfStreamException();
                at += read;
            }
            return data;
        }

        public void Dispose()
        {
            client.Close();
        }

        // the whole answer to a plain GET, header and body, as Latin-1 text
        public static string Get(string path, int port = 8080)
        {
            using (TcpClient client = new TcpClient("localhost", port))
            {
                byte[] request = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: localhost\r\n\r\n");
                client.GetStream().Write(request, 0, request.Length);
                MemoryStream answer = new MemoryStream();
                // CopyTo returns only once the server closes the connection.
                client.GetStream().CopyTo(answer);
                // Latin-1 maps each byte to one char, so PNG bytes such as 0x89 survive for the
                // checks.
                return Encoding.GetEncoding("iso-8859-1").GetString(answer.ToArray());
            }
        }
    }

    // Runs the program's service, which serves every page on port 8080.
    class Service : IDisposable
    {
        ServiceBase service = new Service1();

        public Service()
        {
            // OnStart and OnStop are protected, so both are reached by reflection; OnStart gets an
            // empty args array.
            Call("OnStart", new object[] { new string[0] });
        }

        void Call(string name, object[] args)
        {
            typeof(Service1).GetMethod(name, System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).Invoke(service, args);
        }

        public void Dispose()
        {
            Call("OnStop", null);
        }
    }
}
