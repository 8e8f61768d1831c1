/*
 * Sends a byte array to a device as a series of chunk messages on channel 5 over a reliable,
 * ordered connection; incoming packets on this channel are ignored.
 */
using System;

using ObtaNo.IO;

namespace ObtaNo
{

    public class ByteChannel : NetChannel
    {
        public override void ReadPacket(Packet packet)
        {
        }

        public ByteChannel()
            : base(5)
        {
            reliability = ConnectionReliability.RELIABLE_ORDERED;
        }
		
		public void SendBytes(BMDevice toDevice, String setId, byte[] bytes, int chunkSize)
		{
				
			
		  // Each chunk carries the set id, its offset, its length and the total length; e.g. 10
		  // bytes with chunkSize 4 go as offsets 0, 4, 8 with sizes 4, 4, 2.
		  for (int iIndex = 0; iIndex < bytes.Length; iIndex += chunkSize) {          
				int iTransSize = Math.Min(bytes.Length - iIndex, chunkSize);
             	byte[] aTransBuf = new byte[iTransSize];
	            Array.Copy(bytes, iIndex, aTransBuf, 0, iTransSize);
	
	            Packet packet = new Packet();
	            packet.PacketType = PacketType.DATA;
				packet.Channel = Channel;
	            packet.Message = new BMByteChunk(setId, iIndex, iTransSize, bytes.Length, aTransBuf);
	            this.SendPacket(packet, toDevice);
		  }
		}
		
	}
}
