// The device's main thread: one thread that runs, in order, everything posted to its SynchronizationContext, as
// Android's main looper does.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidDevice
{
    internal sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        readonly Action<Exception> onError;
        int executing;
        long lastActivity = DateTime.UtcNow.Ticks;

        public UiLoop(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsUiThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        /// <summary>Nothing queued and nothing running.</summary>
        public bool IsIdle
        {
            get { return queue.Count == 0 && Volatile.Read(ref executing) == 0; }
        }

        /// <summary>When the loop last took or finished work.</summary>
        public DateTime LastActivity
        {
            get { return new DateTime(Interlocked.Read(ref lastActivity), DateTimeKind.Utc); }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach ((SendOrPostCallback callback, object state) in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref executing);
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    onError(e);
                }
                finally
                {
                    Interlocked.Decrement(ref executing);
                    Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
                }
            }
        }

        /// <summary>Work posted after the loop stopped is dropped.</summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            // Unlike the base SynchronizationContext, which queues work to the thread pool, work
            // goes to this loop's single thread.
            Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
            try
            {
                queue.TryAdd((d, state));
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // Unlike the base class, which runs d on the calling thread, Send runs it on the main
            // thread and waits.
            if (IsUiThread)
            {
                d(state);
                return;
            }
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            // Returns the same loop, not a new context as the base class does, so copies post to
            // the same thread.
            return this;
        }

        /// <summary>Runs func on the main thread and waits for its result (its exception is thrown here).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(state =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        public void Stop()
        {
            queue.CompleteAdding();
            if (!IsUiThread)
            {
                thread.Join(TimeSpan.FromSeconds(5));
            }
        }
    }
}
