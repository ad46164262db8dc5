using System.Threading;
using System.Windows;

namespace Setblock
{
    public static class Adapter
    {
        public static SynchronizationContext Dispacher { get; private set; }

        public static void Initialize()
        {
            if (Dispacher == null)
                Dispacher = SynchronizationContext.Current;
        }

        public static void Invoke(SendOrPostCallback d, object state)
        {
            Dispacher.Send(d, state);
        }

        public static void BeginInvoke(SendOrPostCallback d, object state)
        {
            Dispacher.Post(d, state);
        }
    }
}
