using System;

namespace Scot
{
    /// <summary>
    /// Raised for each new WebSocket: ClassName is the page's name, and a handler may set
    /// the Document that runs it.
    /// </summary>
    public class CreateDocumentEventArgs : EventArgs
    {
        public readonly string ClassName;
        public Document Document;

        public CreateDocumentEventArgs(string className)
        {
            ClassName = className;
        }
    }
}
