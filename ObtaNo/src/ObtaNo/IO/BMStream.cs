using System;
using System.Text;

namespace ObtaNo.IO
{
	/// <summary>
	/// A growable byte buffer that reads back what was written to it. Numbers are kept in the
	/// machine's byte order, as BMParameter packs them with BitConverter, and a string is a short
	/// byte count followed by its UTF-8 bytes. An object is its BMRegistry id followed by its own
	/// WriteExternal; values that are not externalisable travel inside a BMParameter.
	/// </summary>
	public class BMStream
	{
		private byte[] buffer;
		private int length;
		private int position;

		public BMStream() : this(256)
		{
		}

		public BMStream(int size)
		{
			buffer = new byte[Math.Max(size, 1)];
		}

		public BMStream(byte[] bytes)
		{
			buffer = bytes;
			length = bytes.Length;
		}

		public int Length
		{
			get { return length; }
		}

		public byte[] ToArray()
		{
			byte[] result = new byte[length];
			Array.Copy(buffer, result, length);
			return result;
		}

		private byte[] Take(int count)
		{
			if (position + count > length) throw new IndexOutOfRangeException("Read past the end of the stream");
			byte[] result = new byte[count];
			Array.Copy(buffer, position, result, 0, count);
			position += count;
			return result;
		}

		public int ReadInt() { return BitConverter.ToInt32(Take(4), 0); }
		public uint ReadUnsignedInt() { return BitConverter.ToUInt32(Take(4), 0); }
		public short ReadShort() { return BitConverter.ToInt16(Take(2), 0); }
		public ushort ReadUnsignedShort() { return BitConverter.ToUInt16(Take(2), 0); }
		public long ReadLong() { return BitConverter.ToInt64(Take(8), 0); }
		public float ReadFloat() { return BitConverter.ToSingle(Take(4), 0); }
		public double ReadDouble() { return BitConverter.ToDouble(Take(8), 0); }
		public bool ReadBoolean() { return BitConverter.ToBoolean(Take(1), 0); }
		public byte[] ReadBytes(int count) { return Take(count); }

		public string ReadUTF()
		{
			int count = ReadShort();
			return Encoding.UTF8.GetString(Take(count));
		}

		public object ReadObject()
		{
			return ReadObject(true);
		}

		/// <summary>
		/// Reads an id and the object's own fields; with unwrap, a BMParameter gives its value.
		/// </summary>
		public object ReadObject(bool unwrap)
		{
			short id = ReadShort();
			if (id < 0) return null;
			Type type = BMRegistry.GetType(id);
			if (type == null) throw new InvalidOperationException("Unknown object id " + id);
			BMExternalisable obj = (BMExternalisable)Activator.CreateInstance(type, true);
			obj.ReadExternal(this);
			if (unwrap && obj is BMParameter) return ((BMParameter)obj).Value;
			return obj;
		}

		public void WriteBytes(byte[] bytes)
		{
			if (length + bytes.Length > buffer.Length)
			{
				byte[] bigger = new byte[Math.Max(buffer.Length * 2, length + bytes.Length)];
				Array.Copy(buffer, bigger, length);
				buffer = bigger;
			}
			Array.Copy(bytes, 0, buffer, length, bytes.Length);
			length += bytes.Length;
		}

		public void WriteInt(int value) { WriteBytes(BitConverter.GetBytes(value)); }
		public void WriteShort(short value) { WriteBytes(BitConverter.GetBytes(value)); }
		public void WriteFloat(float value) { WriteBytes(BitConverter.GetBytes(value)); }
		public void WriteDouble(double value) { WriteBytes(BitConverter.GetBytes(value)); }
		public void WriteBoolean(bool value) { WriteBytes(BitConverter.GetBytes(value)); }

		public void WriteUTF(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			WriteShort((short)bytes.Length);
			WriteBytes(bytes);
		}

		public void WriteObject(object value)
		{
			if (value == null)
			{
				WriteShort(-1);
				return;
			}
			BMExternalisable obj = value as BMExternalisable ?? new BMParameter(value);
			WriteShort(BMRegistry.GetId(obj.GetType()));
			obj.WriteExternal(this);
		}
	}
}
