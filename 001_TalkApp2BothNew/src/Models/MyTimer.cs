/*
 * One-shot or repeating timer built on Xamarin.Forms.Device.StartTimer. It can be cancelled
 * through a swappable CancellationTokenSource.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace TalkApp2BothNew.Models
{
    public class MyTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;

        private CancellationTokenSource cancellation;


        public MyTimer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;

            this.cancellation = new CancellationTokenSource();
        }

        public void Start(bool periodic = false)
        {
            // The lambda captures the source current at Start time, so a later Stop cancels
            // exactly the runs started before it.
            var cts = cancellation; // safe copy
            Xamarin.Forms.Device.StartTimer(timespan, () => {
                if (cts.IsCancellationRequested) return false;
                this.callback.Invoke();
                // Returning false ends the Forms timer after one tick, and returning true makes it
                // repeat.
                return periodic;
            });
        }

        public void Stop()
        {
            // Swaps in a fresh source and cancels the old one, so pending callbacks stop and a
            // later Start runs again.
            Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
        }
    }
}
