using System;
using System.Net.Sockets;

namespace Scot
{
	// Buffer for asyncron IO
	internal class TcpBuffer : IDisposable
		{
			/// <summary>
			/// Each read fills at most 1024 bytes.
			/// </summary>
			public byte[] Buffer = new byte[1024]; 	// for receiving data 
			public NetworkStream Stream; 			// stream of the socket  

			// Creates an instance of this class with the actual stream
			public TcpBuffer(NetworkStream stream)
			{
				Stream = stream;
			}

			// Implement the IDisposable
			public void Dispose()
			{
				// Disposes the stream passed in, so the owner must not use it afterwards.
				Stream.Dispose();
			}
		}

}
