/*
 * Ping payload carrying a sender UID and the sender's address, serialised as a UTF string followed
 * by an object.
 */
using System;

namespace ObtaNo.IO
{
	public class PingMessage : BMExternalisable {

		public String UID = "";
		public BMAddress deviceAddress;
		
		public PingMessage() {
				
		}
		
		public PingMessage(String id, BMAddress address) {
			UID = id;
			deviceAddress = address;
		}
		
		public void WriteExternal (BMStream output) {
			output.WriteUTF(UID);
			output.WriteObject(deviceAddress);
		}
		
		public void ReadExternal (BMStream input) {
			// Reads in the same order that WriteExternal writes.
			UID = input.ReadUTF();
			deviceAddress = (BMAddress)input.ReadObject();
		}
		
	}
}
