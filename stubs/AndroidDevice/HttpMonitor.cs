// Counts the app's HTTP requests in flight (HttpClient's diagnostic events), so the device can tell when the app
// has settled.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidDevice
{
    internal sealed class HttpMonitor : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static HttpMonitor instance;
        int inFlight;
        long lastActivity = DateTime.UtcNow.Ticks;

        /// <summary>One monitor per process: the listeners are process-wide.</summary>
        public static HttpMonitor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HttpMonitor();
                    DiagnosticListener.AllListeners.Subscribe(instance);
                }
                return instance;
            }
        }

        public int InFlight
        {
            get { return Volatile.Read(ref inFlight); }
        }

        public DateTime LastActivity
        {
            get { return new DateTime(Interlocked.Read(ref lastActivity), DateTimeKind.Utc); }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref inFlight);
                Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref inFlight);
                Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}
