/*
 * Carries a visibility flag as event data; the constructor stores the passed value through
 * IsVisible, which handlers can still change afterward.
 */
using System;

namespace cyleLio.Model
{
    public class VisibleChangedEventArgs : EventArgs
    {
        //https://msdn.microsoft.com/en-us/library/ms229011(v=vs.110).aspx
        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public VisibleChangedEventArgs(bool isVisible)
        {
            this.IsVisible = isVisible;
        }
    }
}
