/*
 * Describes a peer as one IP address with two ports, one for unreliable and one for reliable
 * traffic. Each constructor and ReadExternal rebuild the two cached IPEndPoints; assigning the
 * public fields afterwards does not update them. On the wire the address is a UTF string of the IP
 * followed by the two ports as ints.
 */
using System;
using System.Net;

namespace ObtaNo.IO
{
	public class BMAddress : BMExternalisable {

		public IPAddress address;
		public int unreliablePort;
		public int reliablePort;
		
		private IPEndPoint unreliableEndPoint;
		private IPEndPoint reliableEndPoint;
		
		public BMAddress() {
			
		}
		
		/// <summary>
		/// Both ports stay 0 with this constructor.
		/// </summary>
		public BMAddress(IPAddress address) {
			this.address = address;
            ValidateEndPoints();
		}
		
		public BMAddress(IPAddress address, int unreliablePort, int reliablePort) {
			this.address = address;
			this.unreliablePort = unreliablePort;
			this.reliablePort = reliablePort;

            ValidateEndPoints();
		}

        public BMAddress(string address, int unreliablePort, int reliablePort) {

            try
            {
                this.address = IPAddress.Parse(address);
            }
            catch (Exception)
            {
                // If the text is not an IP literal, it is resolved as a host name and the first
                // returned address is used; a failed lookup throws out of the constructor.
                this.address = Dns.GetHostAddresses(address)[0];
                UnityEngine.Debug.Log("RESOLVED ADDRESS: " + this.address);
            }

			this.unreliablePort = unreliablePort;
			this.reliablePort = reliablePort;

            ValidateEndPoints();
		}

		public void ReadExternal (BMStream stream) {
			String newAddress = stream.ReadUTF();

			try {
				address = IPAddress.Parse(newAddress);
				// The ports are read only after the address string parses; on a failure the
				// exception is only written to the console.
				unreliablePort = stream.ReadInt();
				reliablePort = stream.ReadInt();
                ValidateEndPoints();
			}
			catch (Exception) {
				Console.WriteLine("Address could not be parsed {0}", newAddress);
			}
		}
		
		public void WriteExternal (BMStream stream) {
			stream.WriteUTF(address.ToString());
			stream.WriteInt(unreliablePort);
			stream.WriteInt(reliablePort);
		}
		
		public override String ToString() {
			return "BMAddress[" + address + ":" + unreliablePort + ":" + reliablePort + "]";
		}

        private void ValidateEndPoints() {
            unreliableEndPoint = new IPEndPoint(address, unreliablePort);
            reliableEndPoint = new IPEndPoint(address, reliablePort);
        }
		
		public IPEndPoint UnreliableEndPoint
		{
			get { return unreliableEndPoint; }
		}

        public IPEndPoint ReliableEndPoint
        {
			get { return reliableEndPoint; }
		}

    }
	
}
