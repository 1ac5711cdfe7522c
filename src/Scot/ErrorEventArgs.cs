using System;
namespace Scot
{
	/// This class represents the parameter that will be sent during an
	/// Error Event.
	public class ErrorEventArgs : EventArgs
		{
			public bool Handled;
			public bool Runtime;
			public string Message;

			/// <summary>
			/// Handled always starts false; message and runtime flag are stored as given.
			/// </summary>
			public ErrorEventArgs(string message, bool runtime)
			{
				Handled = false;
				Runtime = runtime;
				Message = message;
			}
		}
}
