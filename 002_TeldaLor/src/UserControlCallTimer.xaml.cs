/*
 * Shows a running call duration in a text block, refreshed twice a second by a timer. Start
 * records the reference time, either now or from a UInt64 converted by ACAUtility.GetDateTime, and
 * starts the timer. Hold switches the display to count from the moment of holding and recolours
 * it. Unhold restores counting from the original start. The Elapsed handler runs on a thread-pool
 * thread, so it re-posts itself to the UI thread before touching the text block.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;


namespace TeldaLor
{
    /// <summary>
    /// Interaction logic for UserControlCallTimer.xaml
    /// </summary>
    public partial class UserControlCallTimer : UserControl
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed off the UI thread, which is why the handler checks
        /// CheckAccess first.
        /// </summary>
        private System.Timers.Timer callTimer = new System.Timers.Timer();
        private DateTime startTime;
        /// <summary>
        /// This value is read only while held is true. It is not cleared on Unhold because the next
        /// Hold overwrites it.
        /// </summary>
        private DateTime holdStartTime;
        bool held = false;

        public UserControlCallTimer()
        {
            InitializeComponent();
            // A 500 ms interval refreshes the seconds digit at least once per second.
            callTimer.Interval = 500;
            callTimer.Elapsed += new System.Timers.ElapsedEventHandler(callTimer_Elapsed);
        }

        public void Start()
        {
            startTime = DateTime.Now;
            callTimer.Start();
        }
        public void Start(UInt64 startTime)
        {
            this.startTime = ACAUtility .GetDateTime(startTime);
            callTimer.Start();
        }
        public void Stop()
        {
            callTimer.Stop();
        }

        public bool IsActive()
        {
            return callTimer.Enabled;
        }

        public void Hold()
        {
            holdStartTime = DateTime.Now;
            held = true;
            // A resource reference, unlike a fixed brush, follows later changes to the named
            // resource.
            TextBlockTime.SetResourceReference(TextBlock.ForegroundProperty, "CallAppearanceHoldForegroundBrush");
        }

        public void Unhold()
        {
            held = false;
            TextBlockTime.SetResourceReference(TextBlock.ForegroundProperty, "CallAppearanceForegroundBrush");
        }

        /// <summary>
        /// When called off the UI thread, the handler queues an identical call on the Dispatcher
        /// and returns. The second call then passes CheckAccess and formats the time.
        /// </summary>
        private void callTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Timers.ElapsedEventHandler(callTimer_Elapsed), sender, e);
                return;
            }
                
            try
            {
                TimeSpan duration;
                if (held)
                    duration = DateTime.Now.Subtract(holdStartTime);
                else
                    duration = DateTime.Now.Subtract(startTime);
                
                // A negative span means the reference time is later than now, which can happen
                // with a UInt64 start time or a clock change.
                if (duration.Ticks >= 0)
                {
                    if (duration.Hours == 0)
                    {
                        // Leading spaces keep the text width steady. For example, 65 s gives "
                        // 1:05" and 12 min 3 s gives "  12:03".
                        if (duration.Minutes < 10)
                        {
                            TextBlockTime.Text = string.Format("   {0}:{1:00}",
                                                       duration.Minutes,
                                                       duration.Seconds);
                        }
                        else
                        {
                            TextBlockTime.Text = string.Format("  {0:00}:{1:00}",
                                                                   duration.Minutes,
                                                                   duration.Seconds);
                        }
                    }
                    else
                        TextBlockTime.Text = string.Format("{0}:{1:00}:{2:00}",
                                                                   duration.Hours,
                                                                   duration.Minutes,
                                                                   duration.Seconds);
                }
                else // Not a believable time so reset
                {
                    TextBlockTime.Text = "   0:00";
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}
