/*
 * Declares the handler signature for events that report an error.
 */
namespace Scot
{
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
