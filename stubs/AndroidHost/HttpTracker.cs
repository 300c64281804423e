// Part of the stand-in phone: counts the app's HTTP requests in flight, from their start until their
// response body has been read or they failed (the runtime's "System.Net.Http" events, which every
// HttpClient reports), so the phone knows when the app is idle.
using System.Diagnostics.Tracing;
using System.Threading;

namespace AndroidHost
{
    sealed class HttpTracker : EventListener
    {
        static int _pending;
        static HttpTracker _listener;

        public static int Pending => Volatile.Read(ref _pending);

        public static void Install() => _listener ??= new HttpTracker();

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
                EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
                Interlocked.Increment(ref _pending);
            else if (e.EventName == "RequestStop")
                Interlocked.Decrement(ref _pending);
        }
    }
}
