/*
 * Runs the C# side of a page: statements and queries go out through the Connection, and messages
 * from the page come back through Received. Answers are handled at once on the receiving thread
 * and wake the waiting Query. Events and script errors are queued as actions for one background
 * thread, which Start launches after queuing OnConnect. Closed wakes every waiting query, then
 * queues OnDisconnect and a null that ends that thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;

namespace Scot
{
    /// <summary>
    /// The C# side of one page in one browser. The server creates it when the page's script
    /// connects; its own code runs on one thread, in the order the page sent the events.
    /// </summary>
    public abstract class Document
    {
        internal Connection Connection;
        BlockingCollection<Action> queue = new BlockingCollection<Action>();
        Dictionary<int, string> answers = new Dictionary<int, string>();
        /// <summary>
        /// Counters for query ids and for the slots of created elements; they are raised with
        /// Interlocked so concurrent callers never get the same number.
        /// </summary>
        int lastQuery, created;
        bool closed;
        /// <summary>
        /// A registered element's key is its index here; items are never removed, so a key stays
        /// valid for the life of the document.
        /// </summary>
        List<Element> registered = new List<Element>();

        protected readonly ElementList Elements;
        protected NameValueCollection Parameters { get; private set; }
        protected readonly Window Window;

        /// <summary>
        /// Raised for a script error in the page; when no handler sets Handled the message
        /// goes to the console.
        /// </summary>
        public event ErrorEventHandler Error;

        protected Document()
        {
            Elements = new ElementList { Doc = this };
            Window = new Window(this);
        }

        protected virtual void OnConnect()
        {
        }

        protected virtual void OnDisconnect()
        {
        }

        protected T GetElementsById<T>(string id) where T : Element, new()
        {
            return (T) Elements[id, typeof(T)];
        }

        protected Collection<T> GetElementsByTagName<T>(string tag) where T : Node, new()
        {
            return new Collection<T> { Doc = this, Expr = "document.getElementsByTagName(" + Js.Str(tag) + ")" };
        }

        protected T CreateElement<T>() where T : Element, new()
        {
            // The tag is the type name in lower case, so Button gives "button"; InputText is the
            // exception and maps to "input".
            string tag = typeof(T) == typeof(InputText) ? "input" : typeof(T).Name.ToLower();
            // The third created element gets the expression "scot.n[3]", and the statement assigns
            // the new node there so later statements can reach it.
            string expr = "scot.n[" + Interlocked.Increment(ref created) + "]";
            Send(expr + "=document.createElement(" + Js.Str(tag) + ")");
            return new T { Doc = this, Expr = expr };
        }

        internal void Send(string statement)
        {
            Connection.Send("x:" + statement);
        }

        // sends an expression and waits for the page's answer; null when it has none
        internal string Query(string expression)
        {
            int id = Interlocked.Increment(ref lastQuery);
            Connection.Send("q" + id + ":" + expression);
            lock (answers)
            {
                // Answers are delivered by Received on the socket's thread, not through the queue,
                // so a handler on the document thread can wait here; a closed connection ends the
                // wait, and the method then returns null.
                while (!answers.ContainsKey(id) && !closed)
                    Monitor.Wait(answers);
                string answer;
                answers.TryGetValue(id, out answer);
                answers.Remove(id);
                return answer;
            }
        }

        internal int Register(Element element)
        {
            lock (registered)
            {
                int key = registered.IndexOf(element);
                if (key < 0)
                {
                    key = registered.Count;
                    registered.Add(element);
                }
                return key;
            }
        }

        internal void Start(Connection connection, NameValueCollection parameters)
        {
            Connection = connection;
            Parameters = parameters;
            // Queued before the thread starts, so OnConnect runs ahead of any event the page
            // sends.
            queue.Add(OnConnect);
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        void Run()
        {
            for (Action action = queue.Take(); action != null; action = queue.Take())
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
        }

        // a message of the page: a(nswer), e(vent), s(yntax error) or r(untime error)
        internal void Received(string message)
        {
            int colon = message.IndexOf(':');
            // For "a7:hello" head is "7" and the answer is "hello"; for "a7" there is no colon,
            // head is "7" and the answer is null.
            string head = colon < 0 ? message.Substring(1) : message.Substring(1, colon - 1);
            switch (message[0])
            {
                case 'a':
                    lock (answers)
                    {
                        answers[int.Parse(head)] = colon < 0 ? null : message.Substring(colon + 1);
                        Monitor.PulseAll(answers);
                    }
                    break;
                case 'e':
                    // "e3:click:10:20" fires "click" on the element with key 3, with ClientX 10
                    // and ClientY 20; with three parts or fewer the position stays 0.
                    string[] parts = message.Substring(1).Split(':');
                    Element element;
                    lock (registered)
                        element = registered[int.Parse(parts[0])];
                    JsInputEventArgs args = new JsInputEventArgs();
                    if (parts.Length > 3)
                    {
                        args.ClientX = (int) Number(parts[2]);
                        args.ClientY = (int) Number(parts[3]);
                    }
                    queue.Add(() => element.Fire(parts[1], args));
                    break;
                case 's':
                case 'r':
                    ErrorEventArgs error = new ErrorEventArgs(message.Substring(1), message[0] == 'r');
                    queue.Add(() => OnError(error));
                    break;
            }
        }

        static double Number(string text)
        {
            double value;
            // Text that does not parse gives 0 instead of an exception; the invariant culture
            // reads '.' as the decimal point.
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        void OnError(ErrorEventArgs e)
        {
            if (Error != null)
                Error(this, e);
            if (!e.Handled)
                Console.WriteLine("Script error: " + e.Message);
        }

        internal void Closed()
        {
            lock (answers)
            {
                closed = true;
                Monitor.PulseAll(answers);
            }
            queue.Add(OnDisconnect);
            // OnDisconnect is queued ahead of the null, so it runs after every event already
            // queued and before Run ends.
            queue.Add(null);
        }
    }

    /// <summary>
    /// The elements of a page by id; the same id gives the same proxy each time.
    /// </summary>
    public class ElementList
    {
        internal Document Doc;
        Dictionary<string, Element> elements = new Dictionary<string, Element>();

        public Element this[string id]
        {
            get { return this[id, typeof(Element)]; }
        }

        public Element this[string id, Type type]
        {
            get
            {
                lock (elements)
                {
                    Element element;
                    // A cached proxy is reused only if it is of the requested type or a subtype.
                    // Otherwise a new proxy of that type replaces it, and any handlers added to
                    // the old proxy stay with the old one.
                    if (!elements.TryGetValue(id, out element) || !type.IsInstanceOfType(element))
                    {
                        element = (Element) Activator.CreateInstance(type);
                        element.Doc = Doc;
                        element.Expr = "document.getElementById(" + Js.Str(id) + ")";
                        elements[id] = element;
                    }
                    return element;
                }
            }
        }
    }
}
