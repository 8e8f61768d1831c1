using System.Collections.Generic;

namespace ObtaNo.IO
{
	/// <summary>
	/// A remote method call: its id, the method, its parameters (each carried as a BMParameter) and
	/// the method that should receive the answer.
	/// </summary>
	public class BMInvoke : BMExternalisable
	{
		private int id;
		private string method = "";
		private object[] parameters = new object[0];
		private string returnMethod = "";

		public BMInvoke()
		{
		}

		public BMInvoke(int id, string method, object[] parameters)
		{
			this.id = id;
			this.method = method;
			this.parameters = parameters ?? new object[0];
		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Method
		{
			get { return method; }
		}

		public object[] Params
		{
			get { return parameters; }
		}

		public string ReturnMethod
		{
			get { return returnMethod; }
			set { returnMethod = value; }
		}

		public void WriteExternal(BMStream output)
		{
			output.WriteInt(id);
			output.WriteUTF(method);
			output.WriteUTF(returnMethod);
			output.WriteInt(parameters.Length);
			foreach (object p in parameters)
			{
				new BMParameter(p).WriteExternal(output);
			}
		}

		public void ReadExternal(BMStream input)
		{
			id = input.ReadInt();
			method = input.ReadUTF();
			returnMethod = input.ReadUTF();
			int count = input.ReadInt();
			List<object> read = new List<object>();
			for (int i = 0; i < count; i++)
			{
				BMParameter p = new BMParameter();
				p.ReadExternal(input);
				read.Add(p.Value);
			}
			parameters = read.ToArray();
		}
	}

	/// <summary>
	/// A plain string message.
	/// </summary>
	public class StringLiteral : BMExternalisable
	{
		public string value = "";

		public StringLiteral()
		{
		}

		public void WriteExternal(BMStream output)
		{
			output.WriteUTF(value);
		}

		public void ReadExternal(BMStream input)
		{
			value = input.ReadUTF();
		}
	}

	/// <summary>
	/// A shake of the phone: its strength on each axis.
	/// </summary>
	public class BMShake : BMExternalisable
	{
		public double x;
		public double y;
		public double z;

		public void WriteExternal(BMStream output)
		{
			output.WriteDouble(x);
			output.WriteDouble(y);
			output.WriteDouble(z);
		}

		public void ReadExternal(BMStream input)
		{
			x = input.ReadDouble();
			y = input.ReadDouble();
			z = input.ReadDouble();
		}
	}

	/// <summary>
	/// One piece of a byte set that ByteChannel splits: the set's id, where the piece starts, its
	/// size, the whole set's size and the bytes.
	/// </summary>
	public class BMByteChunk : BMExternalisable
	{
		public string setId = "";
		public int index;
		public int size;
		public int total;
		public byte[] bytes = new byte[0];

		public BMByteChunk()
		{
		}

		public BMByteChunk(string setId, int index, int size, int total, byte[] bytes)
		{
			this.setId = setId;
			this.index = index;
			this.size = size;
			this.total = total;
			this.bytes = bytes;
		}

		public void WriteExternal(BMStream output)
		{
			output.WriteUTF(setId);
			output.WriteInt(index);
			output.WriteInt(size);
			output.WriteInt(total);
			output.WriteBytes(bytes);
		}

		public void ReadExternal(BMStream input)
		{
			setId = input.ReadUTF();
			index = input.ReadInt();
			size = input.ReadInt();
			total = input.ReadInt();
			bytes = input.ReadBytes(size);
		}
	}
}
