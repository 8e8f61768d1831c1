/*
 * Holds a three-axis acceleration reading as doubles, serialises it as three doubles in x, y, z
 * order, and wraps it in event arguments for channel listeners.
 */
using UnityEngine;
using System;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
	
	public class AccelerationState : BMExternalisable
	{
		
		public double x;
		public double y;
		public double z;
		
		public void WriteExternal (BMStream output)
		{
			output.WriteDouble(x);
			output.WriteDouble(y);
			output.WriteDouble(z);
		}
		
		/// <summary>
		/// Reads in the same x, y, z order that WriteExternal writes.
		/// </summary>
		public void ReadExternal (BMStream input)
		{
			x = input.ReadDouble();
			y = input.ReadDouble();
			z = input.ReadDouble();
		}
				
		/// <summary>
		/// Narrows each axis to float, so any precision beyond single precision is lost.
		/// </summary>
		public Vector3 ToVector3(){
			return new Vector3((float)x, (float)y, (float)z);
		}
		
		public override String ToString ()
		{
			return "AccelInfo [" + x + ", " + y + ", " + z + "]";
		}

	}

    public class AccelerationChangedEventArgs : EventArgs
    {
        public AccelerationState AccelerationState;
        public AccelerationChangedEventArgs(AccelerationState accel)
        {
            this.AccelerationState = accel;
        }
    }
    
}
