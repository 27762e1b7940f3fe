// Stand-in for Mono.Android's Android.Views.MotionEvent and MotionEventActions: a touch, as the device sends it.
namespace Android.Views
{
    public class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }
        public float X { get; }
        public float Y { get; }

        /// <summary>
        /// This stub drops downTime, eventTime and metaState, which Android's Obtain keeps on the
        /// event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, x, y);
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }
}
