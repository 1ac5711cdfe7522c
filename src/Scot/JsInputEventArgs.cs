using System;

namespace Scot
{
    /// <summary>
    /// Mouse position of a DOM event sent back by the page.
    /// </summary>
    public class JsInputEventArgs : EventArgs
    {
        public int ClientX;
        public int ClientY;
    }

    public delegate void JsInputEventHandler(object sender, JsInputEventArgs e);
}
