// Stands in for the Windows Phone 7.1 platform's API (System.Windows.Threading.DispatcherTimer):
// there is no dispatcher here, so Tick is raised from a System.Threading.Timer.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private Timer m_Timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            m_Timer = new Timer(state =>
            {
                var tick = Tick;
                if (tick != null)
                {
                    tick(this, EventArgs.Empty);
                }
            }, null, Interval, Interval);
        }

        public void Stop()
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
        }
    }
}
