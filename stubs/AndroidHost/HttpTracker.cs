// Part of the stand-in phone: counts the app's HTTP requests in flight (all HttpClients report them
// through the HttpHandlerDiagnosticListener), so the phone knows when the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int _pending;
        static IDisposable _subscription;

        public static int Pending => Volatile.Read(ref _pending);

        public static void Install() => _subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpTracker());

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref _pending);
            else if (e.Key == "System.Net.Http.Response")
                Interlocked.Decrement(ref _pending);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
