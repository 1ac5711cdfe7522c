/*
 * Lets a document's code call the browser's alert and location.replace: each method wraps its
 * argument with Js.Str into a script statement and hands it to the owning document's Send.
 */
namespace Scot
{
    /// <summary>
    /// The browser window of a document.
    /// </summary>
    public class Window
    {
        Document doc;
        public readonly Location Location;

        internal Window(Document doc)
        {
            this.doc = doc;
            Location = new Location { Doc = doc };
        }

        public void Alert(string text)
        {
            doc.Send("alert(" + Js.Str(text) + ")");
        }
    }

    public class Location
    {
        internal Document Doc;

        public void Replace(string url)
        {
            Doc.Send("location.replace(" + Js.Str(url) + ")");
        }
    }
}
