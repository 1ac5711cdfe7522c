/*
 * Proxies for page nodes that hold no copy of the node, only a Document and a script expression.
 * Each member extends that expression and either sends a statement or queries the page for a
 * value. Element adds text, style, attributes and event handlers. Handlers are kept per event
 * name, and UpdateRemoteEvents tells the page which names to report back under the key that
 * Document.Register gives the element. Collection evaluates its expression again for each length
 * or index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Scot
{
    /// <summary>
    /// Proxy of a node in the page. Expr is the script expression that finds the node; it is
    /// evaluated each time the node is used.
    /// </summary>
    public class Node
    {
        internal Document Doc;
        internal string Expr;

        internal T Make<T>(string expr) where T : Node, new()
        {
            return new T { Doc = Doc, Expr = expr };
        }

        public Node LastChild
        {
            get { return Make<Node>(Expr + ".lastChild"); }
        }

        public Collection<Node> ChildNodes
        {
            get { return new Collection<Node> { Doc = Doc, Expr = Expr + ".childNodes" }; }
        }

        public void AppendTag(string tag)
        {
            // No proxy is returned for the new element; LastChild reaches it afterwards.
            Doc.Send(Expr + ".appendChild(document.createElement(" + Js.Str(tag) + "))");
        }

        public void AppendChild(Node node)
        {
            Doc.Send(Expr + ".appendChild(" + node.Expr + ")");
        }

        public void RemoveChild(Node node)
        {
            Doc.Send(Expr + ".removeChild(" + node.Expr + ")");
        }

        public T ChangeType<T>() where T : Node, new()
        {
            // Only the type changes: the expression stays the same, and an Element proxy gets a
            // new, empty handler table.
            return Make<T>(Expr);
        }
    }

    public class Element : Node
    {
        Dictionary<string, Delegate> events = new Dictionary<string, Delegate>();

        // the property that Text reads and writes
        internal virtual string TextProperty
        {
            get { return "textContent"; }
        }

        public string Text
        {
            get { return Doc.Query(Expr + "." + TextProperty); }
            // Getting waits on a query to the page and gives null once the connection has closed.
            // Setting sends the text as a quoted literal to TextProperty, which is value for Input
            // proxies and textContent otherwise.
            set { Set(TextProperty, Js.Str(value)); }
        }

        public Style Style
        {
            // Each read gives a new Style that holds nothing but the element, and every setter
            // sends at once.
            get { return new Style { Element = this }; }
        }

        public AttributeList Attribute
        {
            get { return new AttributeList { Element = this }; }
        }

        internal void Set(string member, string value)
        {
            Doc.Send(Expr + "." + member + "=" + value);
        }

        public event JsInputEventHandler OnClick
        {
            add { On("click", value); }
            remove { Off("click", value); }
        }

        public event JsInputEventHandler OnMouseDown
        {
            add { On("mousedown", value); }
            remove { Off("mousedown", value); }
        }

        public event JsInputEventHandler OnMouseUp
        {
            add { On("mouseup", value); }
            remove { Off("mouseup", value); }
        }

        public event JsInputEventHandler OnMouseMove
        {
            add { On("mousemove", value); }
            remove { Off("mousemove", value); }
        }

        public event JsInputEventHandler OnMouseOut
        {
            add { On("mouseout", value); }
            remove { Off("mouseout", value); }
        }

        internal void On(string name, Delegate handler)
        {
            Handle(name, handler, true);
            // Handle changes the local table, and UpdateRemoteEvents then sends the page the new
            // list of event names.
            UpdateRemoteEvents();
        }

        internal void Off(string name, Delegate handler)
        {
            Handle(name, handler, false);
            UpdateRemoteEvents();
        }

        // adds or removes a handler without telling the page
        internal void Handle(string name, Delegate handler, bool add)
        {
            lock (events)
            {
                Delegate d;
                events.TryGetValue(name, out d);
                // Combine and Remove keep one chain per event name, and Combine rejects delegates
                // of different types, so each name must keep one handler type. A chain emptied to
                // null loses its key, so that name is no longer sent to the page.
                d = add ? Delegate.Combine(d, handler) : Delegate.Remove(d, handler);
                if (d == null)
                    events.Remove(name);
                else
                    events[name] = d;
            }
        }

        /// <summary>
        /// Sends the set of events that have handlers, so the page sends these back.
        /// </summary>
        public void UpdateRemoteEvents()
        {
            string names;
            lock (events)
                names = string.Join(",", events.Keys);
            // With handlers for click alone and key 2 this sends "scot.on(<expr>,2,"click")"; with
            // no handlers the names are an empty string.
            Doc.Send("scot.on(" + Expr + "," + Doc.Register(this) + "," + Js.Str(names) + ")");
        }

        internal void Fire(string name, JsInputEventArgs e)
        {
            Delegate d;
            // The chain is taken under the lock but called after the lock is released, so user
            // handlers do not run inside it.
            lock (events)
                events.TryGetValue(name, out d);
            if (d is EventHandler)
                ((EventHandler) d)(this, e);
            else if (d != null)
                ((JsInputEventHandler) d)(this, e);
        }
    }

    public enum Position { Absolute }

    public enum Visibility { Visible, Hidden }

    /// <summary>
    /// The style of an element; lengths are in px.
    /// </summary>
    public class Style
    {
        internal Element Element;

        void Set(string property, string value)
        {
            // Left = 12.5 sends "<expr>.style.left="12.5px"", and Position.Absolute becomes
            // "absolute".
            Element.Set("style." + property, Js.Str(value));
        }

        public float FontSize
        {
            set { Set("fontSize", Js.Num(value) + "px"); }
        }

        public float Left
        {
            set { Set("left", Js.Num(value) + "px"); }
        }

        public float Top
        {
            set { Set("top", Js.Num(value) + "px"); }
        }

        public Position Position
        {
            set { Set("position", value.ToString().ToLower()); }
        }

        public Visibility Visibility
        {
            set { Set("visibility", value.ToString().ToLower()); }
        }
    }

    public class AttributeList
    {
        internal Element Element;

        public string this[string name]
        {
            get { return Element.Doc.Query(Element.Expr + ".getAttribute(" + Js.Str(name) + ")"); }
        }
    }

    /// <summary>
    /// A list of nodes in the page, such as rows, cells or the result of a search.
    /// </summary>
    public class Collection<T> : IEnumerable<T> where T : Node, new()
    {
        internal Document Doc;
        internal string Expr;

        public int Length
        {
            get { return int.Parse(Doc.Query(Expr + ".length")); }
        }

        public T this[int index]
        {
            // Rows[2] becomes "<expr>[2]", which is looked up again in the page on each use; no
            // range check is made here.
            get { return new T { Doc = Doc, Expr = Expr + "[" + index + "]" }; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Length is asked once, so the loop yields that many proxies even if the page's list
            // changes in the meantime.
            int n = Length;
            for (int i = 0; i < n; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
