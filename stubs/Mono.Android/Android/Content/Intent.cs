// Stand-in for Mono.Android's Android.Content.Intent: what to start, read by the device when started.
using System.Collections.Generic;
using Android.Net;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraNotUnknownSource = "android.intent.extra.NOT_UNKNOWN_SOURCE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        /// <summary>An explicit intent naming an activity class.</summary>
        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>The activity class an explicit intent names (Android keeps it as the component name).</summary>
        public System.Type ComponentType { get; }

        public string Action { get; }

        public Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras[name] = value;
            return this;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is bool b ? b : defaultValue;
        }
    }
}
