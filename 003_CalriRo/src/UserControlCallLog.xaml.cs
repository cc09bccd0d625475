/*
 * Hosts four call-log tabs (all, incoming, outgoing and missed), each with its own call grid, and
 * sets that grid's log type when its tab header is clicked or a Show method is called. Each Show
 * method first checks that it is running on the control's UI thread. If it is not, it re-runs
 * itself there through the Dispatcher, using a matching private delegate, before touching the
 * grid. AdjustHeight passes a new height to the tab control and to all four grids, and logs any
 * exception instead of letting it propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// Interaction logic for UserControlCallLog.xaml
    /// </summary>
    public partial class UserControlCallLog : UserControl
    {


        public UserControlCallLog()
        {
            InitializeComponent();


        }

        #region ShowCallGrid

        public void ShowAllCalls()
        {
            // When called from another thread, the method re-invokes itself synchronously through
            // the Dispatcher and returns, so the grid's LogType is only ever set on the thread
            // that owns the control.
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowAllCalls(this.ShowAllCalls));

                return;
            }
            GridAllCalls.LogType = UserControlCallGrid.CallLogType.All;
        }


        public void ShowIncomingCalls()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new  DelegateShowIncomingCalls(this.ShowIncomingCalls));
                return;
            }
            GridIncomingCalls.LogType = UserControlCallGrid.CallLogType.Incoming;
        }

        public void ShowOutgoingCalls()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DelegateShowOutgoingCalls(this.ShowOutgoingCalls));
                return;
            }
            GridOutgoingCalls.LogType = UserControlCallGrid.CallLogType.Outgoing;

        }

        public void ShowMissedCalls()
        {
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new  DelegateShowMissedCalls(this.ShowMissedCalls));

                return;
            }
            GridMissedCalls.LogType = UserControlCallGrid.CallLogType.Missed;
        }


        public void AdjustHeight(double height)
        {
            try
            {
                // Heights of 1 or below are ignored, since subtracting 1 would leave a zero or
                // negative size; for example, height 300 gives the control and tab control 299,
                // while each grid receives the full 300.
                if (height > 1)
                {
                    this.RenderSize = new Size(this.RenderSize.Width, height - 1);

                    tabControlCallLog.Height = height - 1;

                    GridAllCalls.AdjustHeight(height);

                    GridIncomingCalls.AdjustHeight(height);

                    GridOutgoingCalls.AdjustHeight(height);

                    GridMissedCalls.AdjustHeight(height);
                }

            }
            catch (Exception ex)
            {
                // The exception is not rethrown; only its inner exception and stack trace are
                // logged through the logger held by the UserControlMain instance.
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlCallLog_AdjustHeight", "Exception occured while adjusting height of controls", new object[] { "INNEREXCEPTION : " + ex.InnerException, "STACKTRACE : " + ex.StackTrace });
            }



        }


        #endregion




        #region Events

        /// <summary>
        /// Each delegate matches one parameterless Show method, so that method can be queued on the
        /// Dispatcher.
        /// </summary>
        private delegate void DelegateShowAllCalls();
        private delegate void DelegateShowIncomingCalls();
        private delegate void DelegateShowOutgoingCalls();
        private delegate void DelegateShowMissedCalls();



        /// <summary>
        /// Clicking a tab header sets the log type on that tab's own grid.
        /// </summary>
        private void tabItemAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowAllCalls();
        }

        private void tabItemIncoming_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowIncomingCalls();
        }

        private void tabItemOutgoing_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowOutgoingCalls();
        }

        private void tabItemMissed_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowMissedCalls();
        }



        #endregion



    }
}
