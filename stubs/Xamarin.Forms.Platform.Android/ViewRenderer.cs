// Stand-in for Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView>: a renderer that draws an element
// into a native control.
using System;
using Android.Content;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView> : ViewGroup, IVisualElementRenderer
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer()
            : base(Forms.Context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element
        {
            get { return Element; }
        }

        global::Android.Views.View IVisualElementRenderer.View
        {
            get { return Control != null ? (global::Android.Views.View)Control : this; }
        }

        public void SetElement(VisualElement element)
        {
            TView oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            // Only stores the control; Xamarin.Forms' SetNativeControl also adds it as a child
            // view, which this stub does not.
            Control = control;
        }
    }
}
