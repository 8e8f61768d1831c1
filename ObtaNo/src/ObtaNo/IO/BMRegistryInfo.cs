/*
 * A serialisable registry entry that pairs a device and an address with an application id, a slot
 * and, for hosts, player counts.
 */
using System;

namespace ObtaNo.IO
{
	
	public class BMRegistryInfo : BMExternalisable {
		
		public BMDevice device;
		public BMAddress address;
		
	
		public String appID;
		public short slotID;
		
		public short currentPlayers;
		public short maxPlayers;
		
		/// <summary>
		/// A slot id above zero marks a host; zero or a negative value does not.
		/// </summary>
		public bool isHost() {
			return slotID > 0;
		}

		public void WriteExternal(BMStream output) {
			output.WriteObject(device);
			output.WriteObject(address);
			
			output.WriteUTF(appID);
			output.WriteShort(slotID);
			
			//player count is host specific atm
			if (isHost()) {
				output.WriteShort(currentPlayers);
				output.WriteShort(maxPlayers);
			}
		}

        public void ReadExternal(BMStream input)
        {
			device = (BMDevice)input.ReadObject();
			address = (BMAddress)input.ReadObject();
			
			appID = input.ReadUTF();
			// slotID is read before the host check so that the reader reads or skips the two
			// player-count shorts exactly as WriteExternal wrote them.
			slotID = input.ReadShort();
			
			//player count is host specific atm
			if (isHost()) {
				currentPlayers = input.ReadShort();
				maxPlayers = input.ReadShort();
			}

		}
	}
	
}
