/*
 * Proxies for particular kinds of element, each adding members that send or query script on its
 * expression. Table and Row hand out live collections of rows and cells, and Select hands out its
 * options. Input and TextArea switch Text to the value property. Timer asks the page for an
 * interval keyed by its registration and gets each tick back as a "tick" event.
 */
using System;

namespace Scot
{
    public class Table : Element
    {
        public Collection<Row> Rows
        {
            get { return new Collection<Row> { Doc = Doc, Expr = Expr + ".rows" }; }
        }

        public TableCaption CreateCaption()
        {
            return Make<TableCaption>(Expr + ".createCaption()");
        }
    }

    public class Row : Element
    {
        public Collection<Element> Cells
        {
            get { return new Collection<Element> { Doc = Doc, Expr = Expr + ".cells" }; }
        }
    }

    public class TableCaption : Element { }

    public class InputForm : Element { }

    public class Option : Element { }

    public class Img : Element { }

    public class Button : Element { }

    public class Select : Element
    {
        public OptionCollection Options
        {
            get { return new OptionCollection { Doc = Doc, Expr = Expr + ".options" }; }
        }
    }

    public class OptionCollection : Collection<Option>
    {
        public void Add(string text)
        {
            // Add("Red") sends "<expr>.add(new Option("Red"))".
            Doc.Send(Expr + ".add(new Option(" + Js.Str(text) + "))");
        }
    }

    /// <summary>
    /// Input fields and text areas read and write their value as Text.
    /// </summary>
    public class Input : Element
    {
        internal override string TextProperty
        {
            get { return "value"; }
        }

        public string Value
        {
            set { Text = value; }
        }
    }

    public class InputText : Input
    {
        public event EventHandler OnChange
        {
            // OnChange takes a plain EventHandler, which Fire calls as such, passing the event's
            // JsInputEventArgs.
            add { On("change", value); }
            remove { Off("change", value); }
        }
    }

    public class TextArea : Element
    {
        internal override string TextProperty
        {
            get { return "value"; }
        }
    }

    /// <summary>
    /// An interval in the page, keyed by this element; each tick comes back as Elapsed.
    /// </summary>
    public class Timer : Element
    {
        TimeSpan interval;
        bool enabled;

        public TimeSpan Interval
        {
            set { interval = value; Update(); }
        }

        public bool Enabled
        {
            set { enabled = value; Update(); }
        }

        public event EventHandler Elapsed
        {
            // Handle only records the handler and sends no scot.on, since ticks come back for the
            // key that Update registers.
            add { Handle("tick", value, true); }
            remove { Handle("tick", value, false); }
        }

        void Update()
        {
            // A disabled timer sends 0; enabled with a 500 ms interval it sends
            // "scot.timer(k,500)", where k is this element's key. Setting Interval and then
            // Enabled sends twice, first 0 and then the interval.
            Doc.Send("scot.timer(" + Doc.Register(this) + "," + (enabled ? Js.Num(interval.TotalMilliseconds) : "0") + ")");
        }
    }
}
