using System;

namespace ObtaNo.Devices
{
    public class TouchChangedEventArgs : EventArgs
    {

        /// <summary>
        /// Holds the reference passed to the constructor.
        /// </summary>
        public TouchSet TouchSet;

        /// <summary>
        /// Init TouchArgs
        /// </summary>
        /// <param name="touches">Set of touches</param>
        public TouchChangedEventArgs(TouchSet touches)
        {
            TouchSet = touches;
        }

    }


}
