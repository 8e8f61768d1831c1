using System;

namespace ObtaNo.Util
{
	/// <summary>
	/// A fixed number of bits, such as the acknowledged sequences of a channel.
	/// </summary>
	public class Bitfield
	{
		private bool[] bits;

		public Bitfield(int size)
		{
			bits = new bool[size];
		}
	}

	/// <summary>
	/// A point on the phone's screen. ZERO gives a new point each time, since touches change theirs in
	/// place.
	/// </summary>
	public class Point
	{
		public float x;
		public float y;

		public Point()
		{
		}

		public Point(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Point ZERO
		{
			get { return new Point(0, 0); }
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
