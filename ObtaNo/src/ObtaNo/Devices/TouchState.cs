/*
 * Holds one touch: its position, phase, id and screen size, and keeps a copy of the position
 * divided by the screen size. Setting position, reading from a stream and cloning each recompute
 * that normalised position.
 */
using System;
using ObtaNo.IO;
using ObtaNo.Util;

namespace ObtaNo.Devices
{
    public class TouchState : BMExternalisable
    {
        private Point M_position;
        public Point position
        {
            get { return M_position; }
            set
            {
                M_position = value;
                NormalisePosition();
            }
        }

        private Point normalisedPosition;
        public Point NormalisedPosition
        {
            get { return normalisedPosition; }
        }

        private TouchPhase M_phase;
        public TouchPhase phase
        {
            get { return M_phase; }
            set { M_phase = value; }
        }
        public void setPhase(int p) {
            phase = (TouchPhase)p;
        }

        private int M_touchID;
        public int touchID
        {
            get { return M_touchID; }
            set { M_touchID = value; }
        }

        private short screenWidth;

        public short ScreenWidth {
          get {
            return screenWidth;
          }
          set {
            screenWidth = value;
          }
        }

        private short screenHeight;

        public short ScreenHeight {
          get {
            return screenHeight;
          }
          set {
            screenHeight = value;
          }
        }



        public TouchState()
        {
            M_position = Point.ZERO;
            normalisedPosition = Point.ZERO;
        }

        /// <summary>
        /// Wire layout is x and y floats, width and height shorts, then phase and id ints;
        /// ReadExternal must read in this same order.
        /// </summary>
        public void WriteExternal(BMStream stream)
        {
            stream.WriteFloat(M_position.x);
            stream.WriteFloat(M_position.y);
			stream.WriteShort(screenWidth);
			stream.WriteShort(screenHeight);
            stream.WriteInt((int)M_phase);
            stream.WriteInt(M_touchID);
        }

        public void  ReadExternal(BMStream stream)
        {
            if (M_position == null) {
                position = Point.ZERO;
            }
            // The coordinates go into the existing point, bypassing the setter, so normalisation
            // waits until the end, once the screen size has been read.
            position.x = stream.ReadFloat();
            position.y = stream.ReadFloat();
			screenWidth = stream.ReadShort();
			screenHeight = stream.ReadShort();
            M_phase = (TouchPhase)stream.ReadInt();
            M_touchID = stream.ReadInt();
            NormalisePosition();
        }

        protected void NormalisePosition()
        {
            if (normalisedPosition == null) {
                normalisedPosition = Point.ZERO;
            }
            // Divides by the screen size; e.g. x 160 on a 320-wide screen gives 0.5.
            normalisedPosition.x = M_position.x / screenWidth;
            normalisedPosition.y = M_position.y / screenHeight;
        }

        public override String ToString()
        {
            return "TouchData [" + M_position.x + ", " + position.y + "]";
        }

        public TouchState clone(int newPhase)
        {
            // Screen size is assigned before position in the initializer, so the position setter
            // normalises with the copied dimensions; the new Point keeps the clone from sharing
            // the original's point.
            return new TouchState() { screenWidth = this.screenWidth, screenHeight = this.screenHeight, position = new Point(this.position.x, this.position.y), touchID = this.touchID, phase = (TouchPhase)newPhase };
        }
    }
}
