/*
 * Link to the tree inspector: on creation it connects to host (default localhost) and port and
 * sends the serialized tree it sits in as UTF-8 XML, then closes. With no inspector listening it
 * warns and the program goes on.
 */
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using DeepThought;

namespace DtUplink
{
	public class UplinkFacade : Neuron
	{
		public UplinkFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			Neuron host = tryGetChild("host");
			string hostName = (host == null) ? "localhost" : host.Text;
			int port = (int)getChild("port").Number;
			try
			{
				using (TcpClient client = new TcpClient(hostName, port))
				{
					byte[] tree = Encoding.UTF8.GetBytes(getRoot().serialize());
					client.GetStream().Write(tree, 0, tree.Length);
				}
			}
			catch (SocketException e)
			{
				Debug.LogWarning("No tree inspector at " + hostName + ":" + port + ": " + e.Message);
			}
		}
	}
}
