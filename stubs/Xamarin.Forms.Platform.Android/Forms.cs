// Stand-in for Xamarin.Forms.Forms (Android): Init installs the headless platform on the calling (UI) thread.
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Must run on the UI thread: its SynchronizationContext becomes the main thread that
        /// Device.BeginInvokeOnMainThread posts to. Renderers and [Dependency] types are read from
        /// every assembly the activity's assembly reaches.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            SynchronizationContext mainThread = SynchronizationContext.Current ?? new SynchronizationContext();
            Device.PlatformServices = new HeadlessPlatformServices(mainThread, Thread.CurrentThread, activity.GetType().Assembly);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);

            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();

            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportFontAttribute) });
            IsInitialized = true;
        }
    }
}
