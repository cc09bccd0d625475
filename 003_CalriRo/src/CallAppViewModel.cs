/*
 * Holds one call's session data and pushes it into the call appearance control that created it.
 * The constructor stores both objects, then LoadCallData sets the name colour, the name and
 * address text and the incoming or outgoing button view, initialises the call buttons and runs a
 * first Update. Update merges later session data into the stored copy field by field, treats empty
 * strings as no change, and blanks the display when the conference id changes. When asked, it also
 * switches the appearance to the established view and hands the call to the main control's
 * active-call panel.
 */
using System.Windows;
using System.Windows.Media;

namespace CalriRo
{
    public class CallAppViewModel
    {
        /// <summary>
        /// Set from the constructor argument. It is passed by ref to the call buttons' Initialize,
        /// so that call can replace the reference this field holds.
        /// </summary>
        private CallSessionData callData = null;
        /// <summary>
        /// The appearance whose text blocks, call buttons, timer and type indicator this view model
        /// writes to directly.
        /// </summary>
        private CalriRo.UserControlCallAppearance _callAppearance;

        /// <summary>
        /// Both properties read the stored session, so they reflect whatever Update has merged into
        /// it.
        /// </summary>
        public string name
        {
            get
            {
                return callData.name;
            }
        }

        public string address
        {
            get
            {
                return callData.address;
            }
        }

        /// <summary>
        /// The appearance is stored before LoadCallData because LoadCallData writes through it at
        /// once. A null data argument throws at the first name comparison.
        /// </summary>
        public CallAppViewModel(CallSessionData data, UserControlCallAppearance callAppearance)
        {
            callData = data;
            _callAppearance = callAppearance;
            LoadCallData(callData);
        }

        private void LoadCallData(CallSessionData data)
        {
           
            callData = data;

            // A name equal to the localised call-failed message is drawn in red. Any other name
            // gets opaque black, so an appearance that was red earlier goes back to normal.
            if (callData.name == UserControlMain.GetInstance().ResourceStrings["String_MessageCallFailed"].ToString())
                _callAppearance.TextBlockName.Foreground = new SolidColorBrush(Colors.Red);
            else _callAppearance.TextBlockName.Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF000000"));

             _callAppearance.TextBlockName.Text = callData.name;
            _callAppearance.TextBlockAddress.Text = callData.address;

            // Only INCOMING gets the incoming view and a flashing type icon. Every other
            // direction, not just OUTGOING, gets the outgoing view.
            if (callData.direction == CallDirection.INCOMING)
            {
                _callAppearance.CallButtons.SetButtonView(UserControlCallButtons.ButtonView.INCOMING);
                _callAppearance.CallTypeIndicator.FlashImage(true);
            }
            else
            {
                _callAppearance.CallButtons.SetButtonView(UserControlCallButtons.ButtonView.OUTGOING);
            }

            _callAppearance.CallButtons.Initialize(ref callData);
            // The first Update runs with showActiveCall false. It fills the text and buttons
            // without starting the timer, switching to the established view or showing the
            // active-call panel.
            Update(callData, false);
            UpdateCallType();
        }

        /// <summary>
        /// A null data argument is ignored entirely. If data is the same object as callData, every
        /// comparison below is equal and the fields are simply rewritten.
        /// </summary>
        public void Update(CallSessionData data, bool showActiveCall)
        {
            // callData keeps the previously known values, so the comparisons below see what
            // changed in the incoming data before it is merged in.
            if (data != null)
            {
                bool updateButtonView = false;
                // The object casts make this a reference comparison, so two distinct ids with
                // equal content still count as a change. The text is blanked when the call is not
                // focus or the new id is set. A focus call whose new id is null keeps its old id
                // and text.
                if ((object)callData.conferenceId != (object)data.conferenceId)
                {
                    if (!data.isFocus || data.conferenceId != null)
                    {
                        callData.name = "";
                        _callAppearance.TextBlockName.Text = "";
                        callData.address = "";
                        _callAppearance.TextBlockAddress.Text = "";
                        updateButtonView = true;
                        callData.conferenceId = data.conferenceId;
                    }
                }

                // isFocus is copied before UpdateCallType so the indicator sees the new value.
                callData.isFocus = data.isFocus;

                UpdateCallType();

                if (updateButtonView)
                {
                    // Re-applies the current button view to itself, so the buttons redraw for the
                    // changed conference state.
                    _callAppearance.CallButtons.SetButtonView(_callAppearance.CallButtons.GetButtonView());
                }

                // An empty name or address in data leaves the stored value as it is. The test is
                // only against "", so a null value is copied over the stored one.
                if (data.name != "")
                {
                    callData.name = data.name;
                    _callAppearance.TextBlockName.Text = callData.name;
                }

                if (data.address != "")
                {
                    callData.address = data.address;
                    _callAppearance.TextBlockAddress.Text = callData.address;

                    // With no stored name, the address also fills the name line. The equality
                    // check below then hides the duplicate address line.
                    if (callData.name == "")
                    {
                        _callAppearance.TextBlockName.Text = callData.address;
                    }
                }

                // Example: a blank name and address "1001" put "1001" in both blocks, so the
                // address line is hidden. Once a name arrives, the two differ and the line is
                // shown again.
                if(_callAppearance.TextBlockAddress.Text == _callAppearance.TextBlockName.Text)
                    _callAppearance.TextBlockAddress.Visibility = Visibility.Hidden;
                else
                    _callAppearance.TextBlockAddress.Visibility = Visibility.Visible ;

                // Hands the merged object to the appearance, which looks up the contact by address
                // again and rebinds its DataContext.
                _callAppearance.SetCallData(callData);
                
                // Check for the Name & Number to be empty. If it is, just add Unknown as Display
                if (_callAppearance.TextBlockName.Text == "" && _callAppearance.TextBlockAddress.Text == "")
                {
                    // Runs after SetCallData, so the control gets the data before the Unknown
                    // placeholder is put in the name line. A new appearance is not yet in the panel,
                    // whose resources hold the strings, so the text comes from the string table.
                    _callAppearance.TextBlockName.Text = UserControlMain.GetInstance().ResourceStrings["String_TelephonyUnknown"].ToString();
                }

                // An owner label is preferred over the raw owner. This method only expands the
                // owner row; it never collapses it again.
                if (data.lineAppearanceOwner != "")
                {
                    string ownerLabel = data.lineAppearanceOwnerLabel;
                    if (ownerLabel == "")
                        ownerLabel = data.lineAppearanceOwner;

                    _callAppearance.TextBlockOwner.Text = string.Format("({0})", ownerLabel);
                    _callAppearance.RowOwner.Height = GridLength.Auto;
                }

                // Only a change in the remote flag acts. Turning remote on switches to the remote
                // view and stops and hides the timer. Turning it off only clears the flag.
                if (data.remoteSession != callData.remoteSession)
                {
                    callData.remoteSession = data.remoteSession;
                    if (callData.remoteSession)
                    {
                        _callAppearance.CallButtons.SetButtonView(UserControlCallButtons.ButtonView.REMOTE);
                        _callAppearance.CallTimer.Stop();
                        _callAppearance.CallTimer.Visibility = Visibility.Hidden;
                    }
                }

                if (showActiveCall)
                {
                    // The start steps run only on a change into ESTABLISHED, so repeated updates
                    // with showActiveCall do not start the timer again.
                    if (_callAppearance.CallButtons.GetButtonView() != UserControlCallButtons.ButtonView.ESTABLISHED)
                    {
                        _callAppearance.CallTypeIndicator.FlashImage(false);
                        _callAppearance.CallTimer.Start();
                        _callAppearance.CallTimer.Visibility = Visibility.Visible;
                        _callAppearance.CallButtons.SetButtonView(UserControlCallButtons.ButtonView.ESTABLISHED);
                    }

                    UserControlMain.GetInstance().ShowActiveCall(callData);

                    // This is true unless ShowActiveCall gave the appearance different data; in
                    // that case the entry stays visible in the list.
                    if (_callAppearance.GetCallData() == callData)
                    {
                        _callAppearance.Visibility = Visibility.Collapsed;
                    }
                }

                // Runs last, after SetCallData, so the button rules read the merged data. The
                // permitted services come from data, not from the stored copy.
                _callAppearance.UpdateCallButtons(data.servicesPermitted);
            }
        }

        private void UpdateCallType()
        {
            _callAppearance.CallTypeIndicator.UpdateType(callData);
        }
    }
}
