// Stands in for Android's main thread (its Looper and message queue): one thread's queue of work,
// which is also that thread's SynchronizationContext. The phone (stubs/AndroidHost) pumps it.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidStandIn
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback work, object state)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent _posted = new AutoResetEvent(false);

        MainLoop()
        {
            Thread = Thread.CurrentThread;
        }

        /// <summary>The loop of the app's main thread; set by Forms.Init.</summary>
        public static new MainLoop Current { get; private set; }

        public Thread Thread { get; }

        /// <summary>A new loop on the calling thread, which becomes the main thread.</summary>
        public static MainLoop Start()
        {
            Current = new MainLoop();
            SetSynchronizationContext(Current);
            return Current;
        }

        /// <summary>The calling thread's loop, started when it has none.</summary>
        public static MainLoop OnThisThread()
        {
            if (Current == null || Current.Thread != Thread.CurrentThread)
                return Start();
            SetSynchronizationContext(Current);
            return Current;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Enqueue((d, state));
            _posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the queued work on the calling (main) thread; false when there was none.
        /// An exception escaping the app's work is reported, as a crash report would be.</summary>
        public bool RunPending()
        {
            bool any = false;
            while (_queue.TryDequeue(out var item))
            {
                any = true;
                try
                {
                    item.work(item.state);
                }
                catch (Exception ex)
                {
                    AndroidSystem.Report($"crash {ex.GetType().Name}: {ex.Message}");
                }
            }
            return any;
        }

        /// <summary>Timers due within two seconds that have not fired yet (e.g. a close button shown
        /// after 1.5 s): the phone waits for them as for work the app started.</summary>
        public int TimersDueSoon => Volatile.Read(ref _timersDueSoon);
        int _timersDueSoon;
        internal void TimerArmed(TimeSpan interval) { if (interval <= TimeSpan.FromSeconds(2)) Interlocked.Increment(ref _timersDueSoon); }
        internal void TimerFired(TimeSpan interval) { if (interval <= TimeSpan.FromSeconds(2)) Interlocked.Decrement(ref _timersDueSoon); }

        /// <summary>A Forms animation runs (the ticker is on, its frames due every 16 ms): the phone
        /// waits for it as for work the app started.</summary>
        public static bool Animating { get; internal set; }

        /// <summary>Waits at most the given time for new work.</summary>
        public void WaitForWork(int milliseconds) => _posted.WaitOne(milliseconds);
    }
}
