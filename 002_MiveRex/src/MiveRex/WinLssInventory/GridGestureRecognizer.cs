/*
 * Renderer for every Xamarin.Forms Grid on Android that gives the grid a LinearLayout as its
 * native control and translates raw touches into command calls. When the grid has a
 * PressedGestureRecognizer or ReleasedGestureRecognizer, the control's Touch event is hooked. A
 * finger-down event then runs each pressed recognizer's command, and a finger-up event runs each
 * released recognizer's command.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using MiveRex.WinLssInventory.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Grid), typeof(MiveRex.WinLssInventory.GridGestureRecognizer))]

namespace MiveRex.WinLssInventory
{
    [System.Obsolete]
    public class GridGestureRecognizer : ViewRenderer<Grid, ViewGroup>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Grid> e)
        {
            base.OnElementChanged(e);
            // A native control is created only once, when the renderer has none.
            if (e.NewElement != null && Control == null)
            {
                var linearLayout = new Android.Widget.LinearLayout(this.Context);
                this.SetNativeControl(linearLayout);
            }

            // Touch is subscribed only on first attach, so grids reused for a new element get no
            // new handler.
            if (Control != null && e.OldElement == null)
            {
                if (!e.NewElement.GestureRecognizers.Any())
                    return;

                // Matching is by exact type, so subclasses of the two recognizers do not cause a
                // subscription.
                if (e.NewElement.GestureRecognizers.Any(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer)))
                {
                    this.Control.Touch += Control_Touch;
                }
            }
        }

        void Control_Touch(object sender, TouchEventArgs e)
        {
            var action = e.Event.Action;
            // Only Down and Up are handled; Move, Cancel and other actions run no commands.
            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        foreach (var gestureRecognizer in this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(PressedGestureRecognizer)))
                        {
                            var pressedRecognizer = gestureRecognizer as PressedGestureRecognizer;
                            if (pressedRecognizer != null)
                            {
                                if (pressedRecognizer.Command != null)
                                {
                                    // The command runs with its CommandParameter and without a
                                    // CanExecute check.
                                    pressedRecognizer.Command.Execute(pressedRecognizer.CommandParameter);
                                }
                            }
                        }
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        foreach (var gestureRecognizer in this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(ReleasedGestureRecognizer)))
                        {
                            var releasedRecognizer = gestureRecognizer as ReleasedGestureRecognizer;
                            if (releasedRecognizer != null)
                            {
                                if (releasedRecognizer.Command != null)
                                {
                                    releasedRecognizer.Command.Execute(releasedRecognizer.CommandParameter);
                                }
                            }
                        }
                        break;
                    }
            }
        }
    }
}
