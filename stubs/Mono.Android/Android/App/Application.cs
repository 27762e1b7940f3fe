// Stand-in for Mono.Android's Android.App.Application: the process-wide application context.
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context
        {
            get { return DeviceHost.ApplicationContext; }
        }
    }
}
