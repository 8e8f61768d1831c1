/*
 * A serialisable pair of a device and an address, written and read as two objects in that order.
 */
namespace ObtaNo.IO
{
	public class AckPacket : BMExternalisable {

        public BMDevice device;
		public BMAddress address;

        public AckPacket()
        {
        }

        public AckPacket(BMDevice device, BMAddress address) {
            this.device = device;
			this.address = address;
		}
		
		public void WriteExternal (BMStream output) {
            output.WriteObject(device);
			output.WriteObject(address);
		}
		
		public void ReadExternal (BMStream input) {
            // Reads back in WriteExternal order; the casts throw if the stream holds other types.
            device = (BMDevice)input.ReadObject();
			address = (BMAddress)input.ReadObject();
		}
				
	}
}
