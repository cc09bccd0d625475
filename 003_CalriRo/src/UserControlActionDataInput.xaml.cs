using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// The number entry under the active call for a transfer or a consultation call. In transfer
    /// mode the call is passed on to the number, with the subject and account code of the optional
    /// details; in consult mode the active call goes on hold and the number is called.
    /// </summary>
    public partial class UserControlActionDataInput : UserControl
    {
        /// <summary>
        /// Handlers receive true when the details were opened and false when they were closed.
        /// </summary>
        public delegate void MoreDetailsPressedHandler(bool showCallDetails);
        public event MoreDetailsPressedHandler MoreDetailsPressedEvent;

        private bool isConsultMode;

        public UserControlActionDataInput()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The call to transfer, or to consult from.
        /// </summary>
        public CallSessionData CallData { get; set; }

        public bool IsConsultMode
        {
            get
            {
                return this.isConsultMode;
            }
            set
            {
                this.isConsultMode = value;
                this.btnAction.SetResourceReference(ContentProperty, value ? "String_ButtonConsult" : "String_ButtonTransfer");
                this.txtNumber.Clear();
                this.txtNumber.Focus();
            }
        }

        private void btnAction_Click(object sender, RoutedEventArgs e)
        {
            string number = this.txtNumber.Text.Trim();
            if (number.Length == 0 || this.CallData == null)
            {
                return;
            }
            try
            {
                if (this.isConsultMode)
                {
                    UserControlMain.GetInstance().Adapter.ConsultationCall(this.CallData.connectionId, number);
                }
                else
                {
                    UserControlMain.GetInstance().Adapter.TransferCall(this.CallData.connectionId, number, this.txtSubject.Text, this.txtAccountCode.Text);
                }
                this.txtNumber.Clear();
            }
            catch (Exception ex)
            {
                UserControlMain.GetInstance().CalriRoLogger.LogError("UserControlActionDataInput", "Error while transferring or consulting", new object[] { "EXCEPTION:" + ex.ToString() });
            }
        }

        private void txtNumber_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.btnAction_Click(sender, e);
            }
        }

        private void btnMoreDetails_Changed(object sender, RoutedEventArgs e)
        {
            bool show = this.btnMoreDetails.IsChecked == true;
            this.gridDetails.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (this.MoreDetailsPressedEvent != null)
            {
                this.MoreDetailsPressedEvent(show);
            }
        }
    }
}
