// Stand-in for the UI thread of a Xamarin.Forms platform (Android's Looper): a queue of work items that
// the host pumps on the thread that called HeadlessPlatform.Init.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Calnorex.Stubs.FormsPlatform
{
    /// <summary>
    /// The headless main thread: BeginInvokeOnMainThread, timers and await continuations enqueue work here,
    /// and the host runs it with <see cref="RunPending"/>, <see cref="PumpUntil"/> or <see cref="Run{T}"/>.
    /// </summary>
    public sealed class HeadlessMainThread
    {
        private readonly object _gate = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private readonly Thread _thread;

        /// <summary>
        /// Creates the queue and binds it to the calling thread, which becomes the main thread with this
        /// queue's context installed, as Android's main looper has its context before the app is created.
        /// </summary>
        public HeadlessMainThread()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext = new HeadlessSynchronizationContext(this);
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
        }

        /// <summary>The context that posts continuations onto this queue.</summary>
        public SynchronizationContext SynchronizationContext { get; }

        /// <summary>True when called from the main (pump) thread.</summary>
        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>Number of work items waiting.</summary>
        public int PendingCount
        {
            get
            {
                lock (_gate)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>Adds a work item to the end of the queue; safe from any thread.</summary>
        public void Enqueue(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            lock (_gate)
            {
                _queue.Enqueue(action);
            }

            _signal.Set();
        }

        /// <summary>
        /// Runs queued work items, including those they enqueue, until the queue is empty. An exception from
        /// a work item propagates to the caller (as it would crash a real UI thread); later items stay queued.
        /// </summary>
        /// <returns>How many work items ran.</returns>
        public int RunPending()
        {
            EnsureMainThread();
            var count = 0;
            while (TryDequeue(out var action))
            {
                RunOnContext(action);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Runs work items as they arrive until <paramref name="condition"/> holds or <paramref name="timeout"/>
        /// passes; returns whether the condition held.
        /// </summary>
        public bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            EnsureMainThread();
            var watch = Stopwatch.StartNew();
            while (true)
            {
                RunPending();
                if (condition())
                {
                    return true;
                }

                var left = timeout - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }

                _signal.WaitOne(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
        }

        /// <summary>Runs work items as they arrive for the given time (lets timers and animations tick).</summary>
        public void Pump(TimeSpan duration)
        {
            PumpUntil(() => false, duration);
        }

        /// <summary>
        /// The host's event loop: starts <paramref name="work"/> on the main thread and pumps until its task ends,
        /// then returns its result (or rethrows its exception). Throws <see cref="TimeoutException"/> past the timeout.
        /// </summary>
        public T Run<T>(Func<Task<T>> work, TimeSpan? timeout = null)
        {
            EnsureMainThread();
            Task<T> task = null;
            RunOnContext(() => task = work());
            if (!PumpUntil(() => task.IsCompleted, timeout ?? TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The main-thread work did not finish in time.");
            }

            RunPending();
            return task.GetAwaiter().GetResult();
        }

        /// <summary>Same as <see cref="Run{T}"/> for work without a result.</summary>
        public void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            Run(async () =>
            {
                await work();
                return true;
            }, timeout);
        }

        private bool TryDequeue(out Action action)
        {
            lock (_gate)
            {
                if (_queue.Count > 0)
                {
                    action = _queue.Dequeue();
                    return true;
                }
            }

            action = null;
            return false;
        }

        private void RunOnContext(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private void EnsureMainThread()
        {
            if (!IsMainThread)
            {
                throw new InvalidOperationException("The headless main thread can only be pumped from the thread that called HeadlessPlatform.Init.");
            }
        }

        /// <summary>Posts await continuations and async-void exceptions onto the main-thread queue.</summary>
        private sealed class HeadlessSynchronizationContext : SynchronizationContext
        {
            private readonly HeadlessMainThread _owner;

            public HeadlessSynchronizationContext(HeadlessMainThread owner)
            {
                _owner = owner;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _owner.Enqueue(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_owner.IsMainThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim(false))
                {
                    Exception error = null;
                    _owner.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                    if (error != null)
                    {
                        throw new InvalidOperationException("A work item sent to the main thread failed.", error);
                    }
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
