using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Droid
{
    /// <summary>
    /// Launcher activity; NoHistory drops it from the back stack once MainActivity starts, so Back
    /// never returns to the splash.
    /// </summary>
    [Activity(Theme = "@style/Atom.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        Task startupWork;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
        }

        protected override void OnPause()
        {
            Helpers.Debug.WriteString("[winlss] SplashActivity.cs OnPause");
            base.OnPause();
        }

        protected override void OnResume()
        {
            Helpers.Debug.WriteString("[winlss] SplashActivity.cs OnResume");
            base.OnResume();
            // The startup task starts on the first OnResume only, so MainActivity is started once.
            if (startupWork == null)
            {
                startupWork = new Task(() => { SimulateStartup(); });
                startupWork.Start();
            }
        }
        // Prevent the back button from canceling the startup process
        public override void OnBackPressed() { }

        // Simulates background work that happens behind the splash screen
        async void SimulateStartup()
        {
            // The 200 ms wait runs off the UI thread; StartActivity is then called from that
            // background context.
            await Task.Delay(200); // Simulate a bit of startup work.
                                   // homepageını açıyoruz.
                                   
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }
    }
}
