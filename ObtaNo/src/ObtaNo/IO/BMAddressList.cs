/*
 * A serialisable array of BMAddress, written as an int count followed by each address as an
 * object.
 */
using System.Collections.Generic;

namespace ObtaNo.IO
{
	public class BMAddressList : BMExternalisable {
		
		private BMAddress[] list;
		
		/// <summary>
		/// The list stays null until ReadExternal fills it, so Get and Length need that call first.
		/// </summary>
		public BMAddressList() {
			
		}

		/// <summary>
		/// Keeps a reference to the caller's array, so later changes to that array show through.
		/// </summary>
		public BMAddressList(BMAddress[] list) {
			this.list = list;
		}
		
		public BMAddress Get(int index){
			return list[index];
		}
		
		public void ReadExternal (BMStream stream) {
			int length = stream.ReadInt();
			List<BMAddress> items = new List<BMAddress>();
			for (int i=0 ; i<length; i++) {
				items.Add((BMAddress)stream.ReadObject());
			}
			list = items.ToArray();
		}
		
		public void WriteExternal (BMStream stream) {
			stream.WriteInt(list.Length);
			foreach (BMAddress address in list) {
				stream.WriteObject(address);
			}
		}
		
		public int Length {
			get {return list.Length;}
		}
		
	}
}
