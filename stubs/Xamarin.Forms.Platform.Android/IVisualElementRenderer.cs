// Stand-in for Xamarin.Forms.Platform.Android.IVisualElementRenderer: what the platform knows of any renderer.
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        /// <summary>The native view the renderer draws into (its Control when it has one); touches go to it.</summary>
        AView View { get; }

        void SetElement(VisualElement element);
    }
}
