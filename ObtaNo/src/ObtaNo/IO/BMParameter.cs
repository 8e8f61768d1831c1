using System;
using System.Text;

namespace ObtaNo.IO
{
	/// <summary>
	/// This class maintains the value that gets passed by BMInvoke.<br/><br/>
	/// Normally you won't need to use this class<br/><br/>
	/// BMParameter is a wrapper class for the potential types a method parameter might be
	/// from Actionscript. It's responsible for the marshalling and unmarshalling of 
	/// types like Object or Array because it turns them into BMArray or BMObject classes of the
	/// correct type.
	/// </summary>
	public class BMParameter : BMExternalisable
	{
		private object val;

		public BMParameter ()
		{
		}

		public BMParameter (object val)
		{
			this.val = val;
		}

		/// <summary>
		/// Called by BMStream when an object is read
		/// </summary>
		/// <param name="stream">
		/// A <see cref="BMStream"/>
		/// </param>
		public void ReadExternal (BMStream stream)
		{
			// Each value starts with a one-string type tag that selects the read call. An unknown
			// tag leaves val as it was and reads nothing past the tag.
			string type = stream.ReadUTF ();

			switch (type) {
				case "i": 
					val = stream.ReadInt ();
					break;
				case "I": 
					val = stream.ReadUnsignedInt ();
					break;
				case "s": 
					val = stream.ReadShort ();
					break;
				case "S": 
					val = stream.ReadUnsignedShort ();
					break;
				case "f": 
					val = stream.ReadFloat ();
					break;
				case "d": 
					val = stream.ReadDouble ();
					break;
				case "B": 
					val = stream.ReadBoolean ();
					break;
				case "*": 
					val = stream.ReadUTF ();
					break;
				case "@": 
					val = stream.ReadObject ();
					break;
			}
		}

		/// <summary>
		/// Called by BMStream when an object is written
		/// </summary>
		/// <param name="stream">
		/// A <see cref="BMStream"/>
		/// </param>
		public void WriteExternal (BMStream stream)
		{
			// val must be set, since GetType on null throws NullReferenceException.
			Type t = val.GetType ();

			// The tag comes from the CLR short type name, such as "Int32". It is written before
			// the payload so the reader can choose the matching read.
			string type = BMRegistry.GetEncodingForType (t.Name);

			stream.WriteUTF (type);

			// Externalisable values are handed to the stream's object writer instead of being
			// packed as bytes.
			if (val is BMExternalisable) {
				stream.WriteObject (val);
			} else {
				byte[] bytes = null;

				// Types not listed here write only their tag and no payload.
				switch (t.Name) {
					case "Int16": 
						// BitConverter packs in the machine's byte order.
						bytes = BitConverter.GetBytes ((Int16)val); 
						break;
					case "Int32": 
						bytes = BitConverter.GetBytes ((int)val); 
						break;
					case "UInt32": 
						bytes = BitConverter.GetBytes ((uint)val); 
						break;
					case "Single": 
						bytes = BitConverter.GetBytes ((float)val); 
						break;
					case "Double": 
						bytes = BitConverter.GetBytes ((double)val); 
						break;
					case "Boolean": 
						bytes = BitConverter.GetBytes ((bool)val); 
						break;
					case "String": 
						// A string is written as a 16-bit byte count followed by its UTF-8 bytes.
						// For example, "héllo" is 6 bytes, so the count written is 6.
						UTF8Encoding encoding = new UTF8Encoding ();

						byte[] buf = encoding.GetBytes (val as string);

						// Cast to Int16 because the ActionScript Library unpacks a short for
						// the string length.  Forcing a short here will protect us in case
						// the size of the string encroaches on uint and screws the whole thing
						// up.
						stream.WriteShort ((short)buf.Length);
						stream.WriteBytes (buf);
						break;
				}

				// The string case writes its own payload and leaves bytes null.
				if (bytes != null) {
					stream.WriteBytes (bytes);
				}
			}
		}

		public object Value {
			get { return val; }
			set { val = value; }
		}
	}
}
