// Part of the Android stand-in: the main thread's message loop. Posted work and timers run only
// when the thread that owns the loop pumps it, as on Android's main looper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private readonly List<(TimeSpan Due, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        private readonly AutoResetEvent _posted = new AutoResetEvent(false);
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        private Looper()
        {
            Thread = Thread.CurrentThread;
        }

        /// <summary>The loop of the main thread, made by the first Prepare.</summary>
        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; private set; }

        /// <summary>Exceptions thrown by posted work; the app would crash on them.</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        /// <summary>Makes the calling thread the main thread, with a synchronization context that posts to this loop.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper = MainLooper ?? new Looper();
            MainLooper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public void Post(Action anAction)
        {
            _queue.Enqueue(anAction);
            _posted.Set();
        }

        public void PostDelayed(TimeSpan anInterval, Func<bool> aCallback)
        {
            lock (_timers)
            {
                _timers.Add((_clock.Elapsed + anInterval, anInterval, aCallback));
            }

            _posted.Set();
        }

        /// <summary>Runs the posted work and the due timers; true if anything ran.</summary>
        public bool RunPending()
        {
            var ran = false;
            while (_queue.TryDequeue(out var action))
            {
                Run(action);
                ran = true;
            }

            List<(TimeSpan Due, TimeSpan Interval, Func<bool> Callback)> due;
            lock (_timers)
            {
                due = _timers.Where(t => t.Due <= _clock.Elapsed).ToList();
                _timers.RemoveAll(t => due.Contains(t));
            }

            foreach (var timer in due)
            {
                var again = false;
                Run(() => again = timer.Callback());
                if (again)
                {
                    PostDelayed(timer.Interval, timer.Callback);
                }

                ran = true;
            }

            return ran;
        }

        /// <summary>Pumps for the given time, or until the condition holds; returns the condition's value.</summary>
        public bool Pump(TimeSpan aTime, Func<bool> anUntil = null)
        {
            var end = _clock.Elapsed + aTime;
            while (true)
            {
                while (RunPending())
                {
                }

                if (anUntil?.Invoke() == true)
                {
                    return true;
                }

                var left = end - _clock.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    return anUntil == null;
                }

                _posted.WaitOne(left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
            }
        }

        private void Run(Action anAction)
        {
            try
            {
                anAction();
            }
            catch (Exception e)
            {
                Errors.Enqueue(e);
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper aLooper)
            {
                _looper = aLooper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
