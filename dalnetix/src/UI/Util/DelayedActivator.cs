/*
 * Runs an action on a WPF dispatcher after a System.Timers timer elapses. The constructor builds
 * the timer but does not start it; Start arms it. On elapse, the thread-pool handler posts
 * fireAction at Render priority, then stops the timer and posts stopAction at Background priority,
 * so fireAction is queued ahead of stopAction. Dispose closes the timer, and a later Start builds
 * a new one.
 */
using System;
using System.Timers;
using System.Windows.Threading;

namespace dalnetix.UI.Util
{
    public sealed class DelayedActivator : IDisposable
    {
        private Dispatcher dispatcher;

        private Action fireAction;

        private Action stopAction;

        private Timer timer;

        private TimeSpan period;

        private bool disposed;

        public DelayedActivator(Dispatcher dispatcher, Action fireAction, int period)
            : this(dispatcher, fireAction, null, period)
        { }

        public DelayedActivator(Dispatcher dispatcher, Action fireAction, Action stopAction, int period)
            : this(dispatcher, fireAction, stopAction, TimeSpan.FromMilliseconds(period))
        { }

        /// <summary>
        /// The period goes straight into the Timer constructor, which rejects an interval of zero
        /// or less, so such a period throws here.
        /// </summary>
        public DelayedActivator(Dispatcher dispatcher, Action fireAction, Action stopAction, TimeSpan period)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;

            this.fireAction = fireAction;
            this.stopAction = stopAction;

            this.period = period;

            CreateTimer();
        }

        public bool IsRunning
        {
            get
            {
                // A disposed activator reports false because its timer is null.
                return timer != null && timer.Enabled;
            }
        }

        public void Start()
        {
            if (timer == null)
                CreateTimer();

            timer.Start();
        }

        public void Stop()
        {
            Stop(false);
        }

        /// <summary>
        /// With notify false only the timer stops; stopAction is posted asynchronously only when
        /// notify is true and a stopAction was given.
        /// </summary>
        public void Stop(bool notify)
        {
            // After Dispose there is no timer to stop until Start recreates it.
            timer?.Stop();

            if (notify)
            {
                if (stopAction != null)
                    dispatcher.BeginInvoke(
                        stopAction,
                        DispatcherPriority.Background);
            }
        }

        private void CreateTimer()
        {
            timer = new Timer(period.TotalMilliseconds);
            // A recreated timer is closed again by the next Dispose.
            disposed = false;

            timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// This runs on a thread-pool thread, so both actions go through the dispatcher; stopping
        /// here turns the repeating timer into a one-shot after each Start.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs args)
        {
            Trigger();

            Stop(true);
        }

        private void Trigger()
        {
            if (fireAction != null)
                dispatcher.BeginInvoke(
                    fireAction,
                    DispatcherPriority.Render);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag makes a repeated Dispose do nothing until CreateTimer clears the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (timer != null)
                        timer.Close();
                }

                timer = null;

                disposed = true;
            }
        }
    }
}
