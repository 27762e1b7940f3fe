// Stand-in for AndroidX.AppCompat.App.AppCompatActivity (Xamarin.AndroidX.AppCompat): an Activity as far as the app goes.
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
