/*
 * Keeps the latest string received on one BrassMonkey channel.
 */
using UnityEngine;

using BrassMonkey;
using BrassMonkey.IO;

public class StringChannel : NetChannel
{
	public string value = string.Empty;
	
	public StringChannel(int channel, ConnectionReliability _reliability) : base(channel) 
	{
		reliability = _reliability;
		// Reliability is set before Connect so that the connection uses it.
		Connect();
	}
	
	public override void ReadPacket(Packet packet)
	{
		value = ((StringLiteral) packet.Message).value;
	}
}
