/*
 * Shows a modal WPF message dialog whose icon, buttons and optional checkbox are set by a
 * MessageType. The static Show helpers build the window, center it on the owner, block on
 * ShowDialog and return a bool, while Create returns the configured window unshown so the caller
 * can subscribe to its events first. A click on OK or Cancel first raises ClickOkEvent or
 * ClickCancelEvent, then sets DialogResult only when the stored type is CONFIRMATION, then closes
 * the window. SetMessageType records that type once, from the constructor, and the click handlers
 * read it later.
 */
using TeldaLor.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace TeldaLor
{
    public partial class WindowMessageBox
    {
        /// <summary>
        /// Handlers get no arguments, so a subscriber learns nothing about the window or the button
        /// beyond which event fired.
        /// </summary>
        public delegate void ClickedEventManager();    // delegate declaration

        /// <summary>
        /// Holds the combined OK subscribers, or null when there are none. Only the lock-free
        /// accessors below write it.
        /// </summary>
        private ClickedEventManager m_ClickOkEvent;     // backing delegate
        private ClickedEventManager m_ClickCancelEvent; // backing delegate

        /// <summary>
        /// Written by SetMessageType and read by both click handlers to decide whether DialogResult
        /// is assigned.
        /// </summary>
        private MessageType type;

        /// <summary>
        /// Only CONFIRMATION keeps both buttons (relabelled Yes and No) and sets a DialogResult.
        /// NOTIFY, ALERT and STOP show OK alone, and NOTIFY_NO_INPUT shows no buttons.
        /// </summary>
        public enum MessageType
        {
            NOTIFY,
            CONFIRMATION,
            ALERT,
            STOP,
            NOTIFY_NO_INPUT
        }

        /// <summary>
        /// Each accessor reads the current delegate, builds a new combined delegate, and publishes
        /// it with CompareExchange only if no other thread replaced the field in the meantime;
        /// otherwise it retries from the value it found.
        /// </summary>
        public event ClickedEventManager ClickOkEvent   // defines the Clicked event
        {
            add
            {
                ClickedEventManager oldHandler;
                ClickedEventManager curHandler = this.m_ClickOkEvent;
                do
                {
                    oldHandler = curHandler;
                    ClickedEventManager newHandler = (ClickedEventManager)Delegate.Combine(oldHandler, value);
                    // CompareExchange returns what the field held. Example: thread A reads null,
                    // thread B then stores h1, so A's exchange returns h1, which differs from
                    // null; A loops and combines h1 with its own handler, so neither subscription
                    // is lost.
                    curHandler = System.Threading.Interlocked.CompareExchange<ClickedEventManager>(ref this.m_ClickOkEvent, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                ClickedEventManager oldHandler;
                ClickedEventManager curHandler = this.m_ClickOkEvent;
                do
                {
                    oldHandler = curHandler;
                    // Removing a handler that was never added leaves the list as it was. Removing
                    // the only handler yields null, which OnClickOk treats as having no
                    // subscribers.
                    ClickedEventManager newHandler = (ClickedEventManager)Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<ClickedEventManager>(ref this.m_ClickOkEvent, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as ClickOkEvent, but over m_ClickCancelEvent.
        /// </summary>
        public event ClickedEventManager ClickCancelEvent   //defines the Canceled event                                     
        {
            add
            {
                ClickedEventManager oldHandler;
                ClickedEventManager curHandler = this.m_ClickCancelEvent;
                do
                {
                    oldHandler = curHandler;
                    ClickedEventManager newHandler = (ClickedEventManager)Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<ClickedEventManager>(ref this.m_ClickCancelEvent, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
            remove
            {
                ClickedEventManager oldHandler;
                ClickedEventManager curHandler = this.m_ClickCancelEvent;
                do
                {
                    oldHandler = curHandler;
                    ClickedEventManager newHandler = (ClickedEventManager)Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<ClickedEventManager>(ref this.m_ClickCancelEvent, newHandler, oldHandler);
                } while (curHandler != oldHandler);
            }
        }
        /// <summary>
        /// Invokes every OK subscriber synchronously, in subscription order, before the click
        /// handler touches DialogResult.
        /// </summary>
        private void OnClickOk()
        {
            if (m_ClickOkEvent != null)
                m_ClickOkEvent();
        }

        private void OnClickCancel()
        {
            if (m_ClickCancelEvent != null)
                m_ClickCancelEvent();
        }

        /// <summary>
        /// An empty title or message collapses its text block so it takes no layout space. A null
        /// string does not equal "", so it stays Visible with no text.
        /// </summary>
        public WindowMessageBox(string title, string message)
        {
            InitializeComponent();

            this.TextBlockTitle.Text = title;
            this.TextBlockMessage.Text = message;
            this.TextBlockTitle.Visibility = (title == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.TextBlockMessage.Visibility = (message == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            // NOTIFY gives a single OK button and the notify icon.
            this.SetMessageType(MessageType.NOTIFY);
        }

        public WindowMessageBox(string title, string message, MessageType type)
        {
            InitializeComponent();

            this.TextBlockTitle.Text = title;
            this.TextBlockMessage.Text = message;
            this.TextBlockTitle.Visibility = (title == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.TextBlockMessage.Visibility = (message == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            this.SetMessageType(type);
        }

        /// <summary>
        /// Chains to the four-argument constructor with NOTIFY.
        /// </summary>
        public WindowMessageBox(string title, string message, string checkboxText) : this(title, message, checkboxText, MessageType.NOTIFY)
        {
        }

        /// <summary>
        /// The three-argument constructor runs first, so InitializeComponent has already created
        /// ConfirmCheckBox. An empty checkboxText hides the checkbox.
        /// </summary>
        public WindowMessageBox(string title, string message, string checkboxText, MessageType type) : this(title, message, type)
        {            
            ConfirmCheckBox.Content = checkboxText;            
            ConfirmCheckBox.Visibility = (checkboxText == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Each case only changes properties away from their markup defaults and never restores
        /// them, which is sound because this method runs once per window.
        /// </summary>
        private void SetMessageType(MessageType type)
        {
            this.type = type;

            switch (type)
            {
                case MessageType.NOTIFY:
                    {
                        this.ButtonCancel.Visibility = System.Windows.Visibility.Collapsed;                        
                        this.ImageType.ImageNormal = @"Images\popup_notify.png";
                        this.ImageType.ImageDisabled = @"Images\popup_notify.png";
                        break;
                    }
                case MessageType.CONFIRMATION:
                    {                        
                        // SetResourceReference binds the labels dynamically to the resource keys,
                        // so the text follows the resource dictionary instead of being copied
                        // once.
                        this.ButtonOk.SetResourceReference(Button.ContentProperty, "String_ButtonYes");                        
                        this.ButtonCancel.SetResourceReference(Button.ContentProperty, "String_ButtonNo");
                        this.ImageType.ImageNormal = @"Images\popup_confirm.png";
                        this.ImageType.ImageDisabled = @"Images\popup_confirm.png";
                        break;
                    }
                case MessageType.ALERT:
                    {
                        this.ButtonCancel.Visibility = System.Windows.Visibility.Collapsed;                        
                        this.ImageType.ImageNormal = @"Images\popup_alert.png";
                        this.ImageType.ImageDisabled = @"Images\popup_alert.png";
                        break;
                    }
                case MessageType.STOP:
                    {
                        this.ButtonCancel.Visibility = System.Windows.Visibility.Collapsed;                        
                        this.ImageType.ImageNormal = @"Images\popup_stop.png";
                        this.ImageType.ImageDisabled = @"Images\popup_stop.png";
                        break;
                    }
                case MessageType.NOTIFY_NO_INPUT:
                    {
                        // Hides the whole button row, so neither click handler can run. Create
                        // hands back the window so the caller can close it.
                        this.StackPanelButtons.Visibility = System.Windows.Visibility.Collapsed;
                        this.StackPanelMain.Margin = new System.Windows.Thickness(0, 0, 20, 20);
                        this.ImageType.ImageNormal = @"Images\popup_notify.png";
                        this.ImageType.ImageDisabled = @"Images\popup_notify.png";
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// DragMove needs the left button to be down, and this handler runs only on a left-button
        /// press.
        /// </summary>
        private void RectangleBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Subscribers run while the window is still open. For any type other than CONFIRMATION,
        /// DialogResult stays null, and Show turns that into false.
        /// </summary>
        private void ButtonOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnClickOk();

            if (this.type == MessageType.CONFIRMATION)
            {
                this.DialogResult = true;
            }
            
            this.Close();
        }

        /// <summary>
        /// Mirrors the OK handler: Cancel subscribers run first, and a CONFIRMATION dialog reports
        /// false.
        /// </summary>
        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnClickCancel();

            if (this.type == MessageType.CONFIRMATION)
            {
                this.DialogResult = false;
            }
            
            this.Close();
        }

        /// <summary>
        /// ShowDialog returns bool?, and "?? false" maps null to false. Example: CONFIRMATION with
        /// Yes returns true; ALERT with OK returns false.
        /// </summary>
        public static bool Show(System.Windows.Window owner, string title, string message, MessageType type)
        {
            WindowMessageBox messageBox = new WindowMessageBox(title, message, type)
            {
                Owner = owner,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            return messageBox.ShowDialog() ?? false;
        }

        /// <summary>
        /// With NOTIFY the click handlers never set DialogResult, so OK also yields false.
        /// </summary>
        public static bool Show(System.Windows.Window owner, string title, string message)
        {
            WindowMessageBox messageBox = new WindowMessageBox(title, message)
            {
                Owner = owner,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            return messageBox.ShowDialog() ?? false;
        }

        /// <summary>
        /// Returns the checkbox state, not the dialog result. The checkbox is read after ShowDialog
        /// returns, from the closed window object.
        /// </summary>
        public static bool Show(System.Windows.Window owner, string title, string message, string checkBoxText, MessageType type)
        {
            WindowMessageBox messageBox = new WindowMessageBox(title, message, checkBoxText, type);
            messageBox.Owner = owner;
            messageBox.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            messageBox.ShowDialog();

            bool result = false;
            // IsChecked is bool?, and a null (indeterminate) state counts as unchecked.
            if (messageBox.ConfirmCheckBox.IsChecked != null)
            {
                result = (bool)messageBox.ConfirmCheckBox.IsChecked;
            }

            return result;
        }

        /// <summary>
        /// Returns the window unshown, so the caller chooses Show or ShowDialog and can attach
        /// ClickOkEvent or ClickCancelEvent before it appears.
        /// </summary>
        public static WindowMessageBox Create(System.Windows.Window owner, string title, string message, MessageType type)
        {
            WindowMessageBox messageBox = new WindowMessageBox(title, message, type)
            {
                Owner = owner,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            return messageBox;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        } 
    }
}
