// Stand-in for the Tesla preview renderer, Tesla_pt.exe, which the editor starts with -Embedding
// when nothing answers on 127.0.0.1:1337. It speaks the editor's protocol, keeps the objects,
// values and containers that it is sent, answers rays and picks on a flat ground, saves and loads
// terrain and plant files as plain XML, and draws nothing.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TeslaStandIn
{
	/// <summary>
	/// Serves one client: reads each request by its 8-byte header (command, payload size), runs it,
	/// and answers with the same kind of header and the reply, unless the command is one that the
	/// client does not wait for.
	/// </summary>
	public class Server
	{
		public const int DELETE_OBJECT = 5, ADVANCE_TIME = 13, SET_STRING = 14, SET_NIGHT_TIME = 17, SHUTDOWN = 100;

		/// <summary>
		/// Names go over the wire as 128 zero-padded ASCII bytes.
		/// </summary>
		public const int NAME_SIZE = 128;

		static int Main(string[] args)
		{
			// -Embedding, the only argument the editor passes, changes nothing here.
			TcpListener kListener = new TcpListener(IPAddress.Loopback, 1337);
			kListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			kListener.Start();
			Socket kClient = kListener.AcceptSocket();
			// One client only: a second editor finds the port closed and starts its own stand-in.
			kListener.Stop();
			kClient.NoDelay = true;

			Engine kEngine = new Engine(AppDomain.CurrentDomain.BaseDirectory);
			try
			{
				byte[] kHeader;
				while ((kHeader = Receive(kClient, 8)) != null)
				{
					int iCommand = BitConverter.ToInt32(kHeader, 0);
					byte[] kPayload = Receive(kClient, BitConverter.ToInt32(kHeader, 4));
					if (iCommand == SHUTDOWN || kPayload == null)
						break;

					MemoryStream kReply = new MemoryStream();
					BinaryWriter w = new BinaryWriter(kReply);
					w.Write(iCommand);
					w.Write(0);
					kEngine.Execute(iCommand, new BinaryReader(new MemoryStream(kPayload)), w);
					if (iCommand == DELETE_OBJECT || iCommand == ADVANCE_TIME || iCommand == SET_STRING || iCommand == SET_NIGHT_TIME)
						continue;

					// The client reads the header in one receive, so header and reply go in one send.
					w.Seek(4, SeekOrigin.Begin);
					w.Write((int)kReply.Length - 8);
					kClient.Send(kReply.ToArray());
				}
			}
			catch (SocketException)
			{
				// The client went without a SHUTDOWN.
			}
			kClient.Close();
			return 0;
		}

		/// <summary>
		/// Exactly iSize bytes, or null when the client has gone.
		/// </summary>
		static byte[] Receive(Socket kClient, int iSize)
		{
			byte[] kData = new byte[iSize];
			for (int iDone = 0; iDone < iSize; )
			{
				int iRead = kClient.Receive(kData, iDone, iSize - iDone, SocketFlags.None);
				if (iRead == 0)
					return null;
				iDone += iRead;
			}
			return kData;
		}

		public static void WriteString(BinaryWriter w, string s)
		{
			byte[] kData = new byte[NAME_SIZE];
			Encoding.ASCII.GetBytes(s, 0, Math.Min(s.Length, NAME_SIZE), kData, 0);
			w.Write(kData);
		}

		public static string ReadString(BinaryReader r)
		{
			return Text(r.ReadBytes(NAME_SIZE));
		}

		/// <summary>
		/// A stored name: its bytes up to the first zero.
		/// </summary>
		public static string Text(byte[] kData)
		{
			int iLength = Array.IndexOf(kData, (byte)0);
			return Encoding.ASCII.GetString(kData, 0, iLength < 0 ? kData.Length : iLength);
		}
	}
}
