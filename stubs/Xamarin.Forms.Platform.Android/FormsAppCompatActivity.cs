// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a Xamarin.Forms app.
using System;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        bool started;

        /// <summary>Between OnResume and OnPause.</summary>
        public bool IsResumed { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Shows the app in this activity: it becomes Application.Current, and its alerts open on the screen. Its
        /// page is made when the activity is resumed (at once if it already is).
        /// </summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            if (this.application != null)
            {
                this.application.PropertyChanged -= OnApplicationPropertyChanged;
            }
            this.application = application;
            Application.SetCurrentApplication(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            Platform.Show(this);
            if (IsResumed)
            {
                Platform.Realize();
            }
        }

        void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && IsResumed)
            {
                Platform.Realize();
            }
        }

        /// <summary>
        /// The page on top becomes visible (Appearing); the app is started the first time, resumed after that.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            IsResumed = true;
            if (application == null)
            {
                return;
            }
            Application.SetCurrentApplication(application);
            Platform.Realize();
            application.MainPage?.SendAppearing();
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else
            {
                application.SendResume();
            }
        }

        /// <summary>
        /// The page on top is covered (Disappearing) and the app goes to sleep.
        /// </summary>
        protected override void OnPause()
        {
            if (application != null && IsResumed)
            {
                application.MainPage?.SendDisappearing();
                application.SendSleep();
            }
            IsResumed = false;
            base.OnPause();
        }

        /// <summary>
        /// The main page handles the back key first (a shell pops its section's stack); only when it does not is
        /// it the activity's.
        /// </summary>
        public override void OnBackPressed()
        {
            if (application?.MainPage != null && application.MainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }
    }
}
