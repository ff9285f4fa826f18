using System;
using System.Collections.Concurrent;
using System.Threading;

namespace EltaNia.Tests
{
    /// <summary>
    /// The phone's main thread: the work a test starts, and what the app awaits in it, goes on
    /// one thread, one piece after another, so the app's pages are never changed from two threads
    /// at once.
    /// </summary>
    public sealed class MainThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> work = new BlockingCollection<(SendOrPostCallback, object)>();

        public MainThread()
        {
            Thread thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach ((SendOrPostCallback callback, object state) in work.GetConsumingEnumerable())
                {
                    callback(state);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            // Once the test has ended there is no main thread: what comes later runs on the pool.
            try
            {
                work.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                ThreadPool.QueueUserWorkItem(s => d(s), state);
            }
        }

        public void Dispose()
        {
            work.CompleteAdding();
        }
    }
}
