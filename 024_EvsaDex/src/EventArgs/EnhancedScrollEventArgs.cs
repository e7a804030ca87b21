/*
 * Scroll event data with decimal old and new values, the scroll type and its orientation, set only
 * by a constructor.
 */
using System;
using System.Windows.Forms;

namespace EvsaDex.EventArgs
{
    public class EnhancedScrollEventArgs : System.EventArgs
    {
        /// <summary>
        /// Defaults describe an ended vertical scroll from 0 to 0.
        /// </summary>
        public EnhancedScrollEventArgs()
        {
            this.NewValue = 0;
            this.OldValue = 0;
            this.Type = ScrollEventType.EndScroll;
            this.ScrollOrientation = ScrollOrientation.VerticalScroll;
        }

        public EnhancedScrollEventArgs(decimal OldValue, decimal NewValue, ScrollEventType Type, ScrollOrientation ScrollOrientation)
        {
            this.NewValue = NewValue;
            this.OldValue = OldValue;
            this.ScrollOrientation = ScrollOrientation;
            this.Type = Type;
        }

        /// <summary>
        /// Private setters make each instance read-only once constructed.
        /// </summary>
        public decimal OldValue { get; private set; }

        public decimal NewValue { get; private set; }

        public ScrollOrientation ScrollOrientation { get; private set; }

        public ScrollEventType Type { get; private set; }
    }
}
