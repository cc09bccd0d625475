using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace CalriRo
{
    /// <summary>
    /// One tab of the call log: the entries of the panel's call log of one kind, newest first.
    /// </summary>
    public class UserControlCallGrid : UserControl
    {
        /// <summary>
        /// Which entries the grid lists; Missed also lists calls the caller gave up on.
        /// </summary>
        public enum CallLogType { All, Incoming, Outgoing, Missed }

        private readonly DataGrid grid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, HeadersVisibility = DataGridHeadersVisibility.Column };
        private CallLogType logType;

        public UserControlCallGrid()
        {
            this.grid.Columns.Add(new DataGridTextColumn { Header = "Name", Binding = new Binding("calling_party_name") });
            this.grid.Columns.Add(new DataGridTextColumn { Header = "Number", Binding = new Binding("dialback_number") });
            this.grid.Columns.Add(new DataGridTextColumn { Header = "Time", Binding = new Binding("call_timestamp") });
            this.grid.Columns.Add(new DataGridTextColumn { Header = "Calls", Binding = new Binding("number_of_calls") });
            this.Content = this.grid;
        }

        /// <summary>
        /// Setting the kind fills the grid again from the current call log.
        /// </summary>
        public CallLogType LogType
        {
            get
            {
                return this.logType;
            }
            set
            {
                this.logType = value;
                IEnumerable<callLogEntry> entries = UserControlMain.GetInstance().callLog ?? new List<callLogEntry>();
                switch (value)
                {
                    case CallLogType.Incoming:
                        entries = entries.Where(entry => entry.call_type == callType.INCOMING);
                        break;
                    case CallLogType.Outgoing:
                        entries = entries.Where(entry => entry.call_type == callType.OUTGOING);
                        break;
                    case CallLogType.Missed:
                        entries = entries.Where(entry => entry.call_type == callType.MISSED || entry.call_type == callType.ABANDONED);
                        break;
                }
                this.grid.ItemsSource = entries.OrderByDescending(entry => entry.call_timestamp).ToList();
            }
        }

        /// <summary>
        /// Fits the grid below the tab headers of a call log of the given height.
        /// </summary>
        public void AdjustHeight(double height)
        {
            this.grid.Height = height > 30 ? height - 30 : height;
        }
    }
}
