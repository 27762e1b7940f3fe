/*
 * Two Xamarin.Forms gesture recognizers, one for press and one for release, that can sit in a
 * view's GestureRecognizers collection and carry a bindable command and parameter. Both classes
 * only store these values through bindable properties; neither runs the command itself.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Gestures
{
    public class PressedGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PressedGestureRecognizer),
                default(ICommand));

        /// <summary>
        /// TwoWay by default, so a parameter set on the recognizer is written back to the bound
        /// source unless the binding names another mode.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PressedGestureRecognizer),
                default(object), BindingMode.TwoWay);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }

    public class ReleasedGestureRecognizer : Element, IGestureRecognizer
    {
        /// <summary>
        /// Registered with ReleasedGestureRecognizer as owner, so it is a separate property from
        /// the pressed recognizer's Command.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ReleasedGestureRecognizer),
                default(ICommand));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ReleasedGestureRecognizer),
                default(object), BindingMode.TwoWay);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
    

}
