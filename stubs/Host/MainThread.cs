// Part of the phone stand-in: the phone's main thread. The app is created, started and driven on
// it, and what is posted to it (Device.BeginInvokeOnMainThread, what the app awaits there, timers
// and animations) runs there, one piece after another, so the app's pages are never changed from
// two threads at once.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Host
{
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> work = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(() =>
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

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            work.Add((d, state));
        }

        /// <summary>
        /// Runs the function on the main thread and gives its result once it has run there.
        /// </summary>
        public T Run<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            TaskCompletionSource<T> result = new TaskCompletionSource<T>();
            Post(_ =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            }, null);
            return result.Task.GetAwaiter().GetResult();
        }
    }
}
