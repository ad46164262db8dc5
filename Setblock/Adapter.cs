/*
 * Captures the UI thread's synchronization context on the first Initialize call, so background
 * threads can run delegates on that thread: Invoke blocks until the delegate finishes, while
 * BeginInvoke queues it and returns at once.
 */
using System.Threading;
using System.Windows;

namespace Setblock
{
    public static class Adapter
    {
        public static SynchronizationContext Dispatcher { get; private set; }

        public static void Initialize()
        {
            if (Dispatcher == null)
                Dispatcher = SynchronizationContext.Current;
        }

        public static void Invoke(SendOrPostCallback d, object state)
        {
            Dispatcher.Send(d, state);
        }

        public static void BeginInvoke(SendOrPostCallback d, object state)
        {
            Dispatcher.Post(d, state);
        }
    }
}
