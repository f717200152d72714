/*
 * Shared side of a touch-tracking effect. A view gets a TouchEffect, and the platform effect found
 * under the name "XamarinDocs.TouchEffect" calls OnTouchAction for each finger event. That call
 * raises TouchAction with the touched element as sender. Each TouchActionEventArgs carries the
 * finger's id, the action type, its location and whether the finger still touches.
 */
using Xamarin.Forms;

namespace TouchTracking
{
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public class TouchActionEventArgs : System.EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; private set; }
        public TouchActionType Type { get; private set; }
        public Point Location { get; private set; }
        public bool IsInContact { get; private set; }
    }

    /// <summary>
    /// Reports the fingers on the view it is attached to; the platform effect calls OnTouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        /// <summary>
        /// The name must match the platform effect's resolution group and export name, or no
        /// platform effect is attached.
        /// </summary>
        public TouchEffect() : base("XamarinDocs.TouchEffect")
        {
        }

        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
