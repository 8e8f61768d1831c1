/*
 * Holds the touches of one frame and serialises them as a count followed by each TouchState, in
 * order.
 */
using System.Collections.Generic;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
    public class TouchSet : BMExternalisable
    {

        private TouchState[] touches;

        public void WriteExternal(BMStream output)
        {
            int size = touches.Length;
            output.WriteInt(size);
            for (int i = 0; i < size; i++) {
                touches[i].WriteExternal(output);

            }

        }

        public void ReadExternal(BMStream input)
        {
            // Reading replaces the whole array with exactly the count given in the stream; a count
            // of zero gives an empty array.
            int size = input.ReadInt();
            List<TouchState> read = new List<TouchState>();
            for (int i = 0; i < size; i++) {
                TouchState state = new TouchState();
                state.ReadExternal(input);
                read.Add(state);
            }
            touches = read.ToArray();
        }

        public TouchState[] Touches
        {
            get { return touches; }
        }

    }
}
