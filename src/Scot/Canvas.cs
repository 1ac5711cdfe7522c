/*
 * Turns canvas drawing calls into script statements sent to the page. Canvas.Context builds a
 * CanvasContext whose expression calls getContext("2d") on the canvas each time a statement runs.
 * Setters and drawing methods format their arguments with Js and send one statement each through
 * the Document. CanvasFont keeps a size and a family and resends the whole font string when either
 * changes. SolidFill formats colors as CSS rgba() strings.
 */
using System.Drawing;

namespace Scot
{
    public class Canvas : Element
    {
        public CanvasContext Context
        {
            // Each read makes a new context proxy with a fresh CanvasFont at its defaults, so font
            // parts set through an earlier proxy are not known to this one.
            get { return new CanvasContext(Doc, Expr + ".getContext(\"2d\")"); }
        }
    }

    /// <summary>
    /// The 2d drawing context of a canvas; each call is sent to the page.
    /// </summary>
    public class CanvasContext
    {
        Document doc;
        string expr;
        public readonly CanvasFont Font;

        internal CanvasContext(Document doc, string expr)
        {
            this.doc = doc;
            this.expr = expr;
            Font = new CanvasFont { Context = this };
        }

        internal void Set(string member, string value)
        {
            // Sends a plain assignment, so shadowBlur 2.5 gives "<expr>.shadowBlur=2.5"; the value
            // must already be a script literal.
            doc.Send(expr + "." + member + "=" + value);
        }

        void Call(string method, params double[] args)
        {
            // MoveTo(1.5, 2) sends "<expr>.moveTo(1.5,2)"; with no arguments the list is empty, as
            // in "stroke()".
            doc.Send(expr + "." + method + "(" + string.Join(",", System.Array.ConvertAll(args, Js.Num)) + ")");
        }

        public double ShadowBlur
        {
            set { Set("shadowBlur", Js.Num(value)); }
        }

        public Color ShadowColor
        {
            set { Set("shadowColor", Js.Str(SolidFill.Css(value))); }
        }

        public SolidFill FillStyle
        {
            set { Set("fillStyle", Js.Str(SolidFill.Css(value.Color))); }
        }

        public SolidFill StrokeStyle
        {
            set { Set("strokeStyle", Js.Str(SolidFill.Css(value.Color))); }
        }

        public void FillRect(double x, double y, double width, double height)
        {
            Call("fillRect", x, y, width, height);
        }

        public void MoveTo(double x, double y)
        {
            Call("moveTo", x, y);
        }

        public void LineTo(double x, double y)
        {
            Call("lineTo", x, y);
        }

        public void Stroke()
        {
            Call("stroke");
        }

        public void BeginPath()
        {
            Call("beginPath");
        }

        public void Arc(double x, double y, double radius, double startAngle, double endAngle)
        {
            Call("arc", x, y, radius, startAngle, endAngle);
        }

        public void FillText(string text, double x, double y)
        {
            Text("fillText", text, x, y);
        }

        public void StrokeText(string text, double x, double y)
        {
            Text("strokeText", text, x, y);
        }

        void Text(string method, string text, double x, double y)
        {
            doc.Send(expr + "." + method + "(" + Js.Str(text) + "," + Js.Num(x) + "," + Js.Num(y) + ")");
        }
    }

    /// <summary>
    /// Font of a canvas context; setting a part sends the whole font.
    /// </summary>
    public class CanvasFont
    {
        internal CanvasContext Context;
        string family = "sans-serif";
        double size = 10;

        public string Family
        {
            set { family = value; Update(); }
        }

        public double Size
        {
            set { size = value; Update(); }
        }

        void Update()
        {
            // Setting Family to "serif" on a fresh font sends "10px serif", since the size keeps
            // its default of 10.
            Context.Set("font", Js.Str(Js.Num(size) + "px " + family));
        }
    }

    public class SolidFill
    {
        internal readonly Color Color;

        public SolidFill(Color color)
        {
            Color = color;
        }

        internal static string Css(Color c)
        {
            // Alpha is scaled from 0–255 to 0–1, so Color.Red gives "rgba(255,0,0,1)" and a color
            // with alpha 0 ends in ",0)".
            return "rgba(" + c.R + "," + c.G + "," + c.B + "," + Js.Num(c.A / 255.0) + ")";
        }
    }
}
