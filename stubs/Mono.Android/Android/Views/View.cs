// Stand-in for Mono.Android's Android.Views.View: a native view with padding, background, focus and touch.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Subscribing marks touches as handled unless a handler clears Handled.
        /// </summary>
        public event EventHandler<TouchEventArgs> Touch;

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public Drawable Background { get; private set; }

        /// <summary>
        /// The stand-in's views are never attached to a window, so they have no window token.
        /// </summary>
        public IBinder WindowToken
        {
            get { return null; }
        }

        /// <summary>
        /// Delivers a touch as Android does: to the Touch handlers; false when nothing handled it.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            EventHandler<TouchEventArgs> handler = Touch;
            if (handler == null)
            {
                return false;
            }
            TouchEventArgs args = new TouchEventArgs(true, e);
            handler(this, args);
            return args.Handled;
        }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public virtual void ClearFocus()
        {
        }
    }
}
