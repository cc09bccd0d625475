/*
 * Shows one shared window that stacks call cards (UserControlCallToast) and text notification
 * cards (UserControlNotificationToast) in StackPanelCallToast, and keeps it at the bottom-right of
 * the work area. Public methods may be called from any thread: each checks CheckAccess and runs
 * its work on the window's dispatcher, mostly with a blocking Invoke so results and flags are
 * ready when the call returns. Call cards are found by the first item of their ConnectionID, and
 * hotkey methods act either on the card holding keyboard focus or on the single active connected
 * call. Adding a card makes the window visible, and hiding it also empties the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TeldaLor.Session;
using DesktopIntegration.Adapter;

namespace TeldaLor
{
    public partial class WindowCallToast : Window
    {
        /// <summary>
        /// Shared window behind Instance; because the constructor is private and only Instance
        /// calls it, instance and this refer to the same window inside member code.
        /// </summary>
        private static WindowCallToast instance = null;
        /// <summary>
        /// Set by Button_PreviewMouseDown and consumed by the next Close_GotFocus, so focus gained
        /// from a mouse press skips the spoken prompt once and then resets.
        /// </summary>
        private bool buttonPressed = false;

        /// <summary>
        /// Typed delegates let ClearAllToastsAndWindow and GetCallToast re-enter themselves through
        /// Dispatcher.Invoke, which keeps GetCallToast's return value.
        /// </summary>
        private delegate void ClearAllToastsAndWindowHandler();
        private delegate UserControlCallToast GetCallToastHandler(ConnectionID connId);

        private WindowCallToast()
        {
            this.InitializeComponent();
            this.Opacity = 1.0;
            // The label shows the stored username after passing it through ACAUtility.DecryptText.
            LoggedInName.Content = ACAUtility.DecryptText(Properties.Settings.Default.Username);
        }

        /// <summary>
        /// Creates the window on first read, which ties its Dispatcher to that thread; every
        /// CheckAccess below compares against that thread.
        /// </summary>
        public static WindowCallToast Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WindowCallToast();
                }
                return instance;
            }
        }

        /// <summary>
        /// Unlike Instance, never creates the window and returns null until Instance has been read
        /// once.
        /// </summary>
        public static WindowCallToast GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// With retryNotification, sData is a whole number of seconds; without it, sData becomes
        /// the card text as is.
        /// </summary>
        public void AddNotification(string sData, Boolean retryNotification = false)
        {
            Action SetAction = () =>
            {
                try
                {
                    if (retryNotification)
                    {
                        // A non-numeric sData throws here and the empty catch below drops the
                        // notification with nothing shown.
                        int retryTimeSeconds = Convert.ToInt32(sData);
                        // Splits seconds into minutes and remainder, for example 125 gives min 2
                        // and sec 5 (String_Retry_Min_Sec), 120 gives 2 and 0 (String_Retry_Min),
                        // 45 gives 0 and 45 (String_Retry_Sec).
                        int min = retryTimeSeconds / 60;
                        int sec = retryTimeSeconds % 60;

                        String failoverStr = String.Empty;

                        if (min > 0 && sec > 0)
                        {
                            failoverStr = String.Format(ACAUtility.ResourceStrings["String_Retry_Min_Sec"].ToString(), min, sec);
                        }
                        else if (min > 0 && sec == 0)
                        {
                            failoverStr = String.Format(ACAUtility.ResourceStrings["String_Retry_Min"].ToString(), min);
                        }
                        else if (min == 0 && sec > 0)
                        {
                            failoverStr = String.Format(ACAUtility.ResourceStrings["String_Retry_Sec"].ToString(), sec);
                        }

                        // Zero or negative replaces the retry text with the login prompt;
                        // otherwise the retry text is prefixed with the connection-loss line
                        // naming the configured server.
                        if (retryTimeSeconds < 1)
                        {
                            failoverStr = ACAUtility.ResourceStrings["String_Try_Login"].ToString();
                        }
                        else
                        {
                            failoverStr = String.Format(ACAUtility.ResourceStrings["String_Connection_Loss"].ToString(), MainWindow.Instance.Client.Config.server) + "\n" + failoverStr;
                        }
                        // A value equal to MainWindow's retryTimeSeconds creates a new card
                        // flagged as a retry card; other values reuse or retire existing retry
                        // cards instead of stacking more.
                        if (retryTimeSeconds == MainWindow.Instance.retryTimeSeconds)
                        {
                            AddNotificationToast(failoverStr, true);
                        }
                        else
                        {
                            // At zero the login prompt is added as an ordinary card and every
                            // retry-flagged card is closed.
                            if (retryTimeSeconds < 1)
                            {
                                AddNotificationToast(failoverStr);
                                foreach (UserControlNotificationToast item in instance.StackPanelCallToast.Children.OfType<UserControlNotificationToast>())
                                {
                                    if (item.RetryNotification)
                                    {
                                        item.CloseControl();
                                    }
                                }
                            }
                            else
                            {
                                // Positive values that differ from retryTimeSeconds only rewrite
                                // the text of retry-flagged cards, so nothing appears if none
                                // exists.
                                foreach (UserControlNotificationToast item in instance.StackPanelCallToast.Children.OfType<UserControlNotificationToast>())
                                {
                                    if (item.RetryNotification)
                                    {
                                        item.Note = failoverStr;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        AddNotificationToast(sData);
                    }
                }
                catch { }

            };
            // Invoke blocks the calling thread until the card work has finished on the UI thread.
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// Appends the card at the bottom of the stack and shows the window; it touches Children
        /// directly, so it runs only from dispatcher-side code in AddNotification.
        /// </summary>
        private void AddNotificationToast(string sData, Boolean retryNotification = false)
        {
            UserControlNotificationToast toast = new UserControlNotificationToast();
            toast.Note = sData;
            toast.RetryNotification = retryNotification;
            StackPanelCallToast.Children.Add(toast);
            MakeVisible();
        }

        public void MakeVisible()
        {
            try
            {
                this.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hiding also removes every card, call and notification alike, so a later show starts from
        /// an empty stack.
        /// </summary>
        public void MakeInvisible()
        {
            try
            {
                this.Visibility = Visibility.Hidden;
                this.StackPanelCallToast.Children.Clear();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The status checks are ordered: an incoming unheld call with a visible answer button wins
        /// first, then an outgoing call with both buttons hidden, then any visible hold button,
        /// then a held call with a visible answer button; if none match, CallStatus keeps the
        /// control's own value.
        /// </summary>
        public void AddCallAppearance(CallSessionData sessionData)
        {
            // Either thread derives the CallStatus text and focuses the new card.
            Action add = () =>
                {
                    try
                    {
                        UserControlCallToast toast = new UserControlCallToast(sessionData);
                        toast.IsTabStop = true;

                        if (sessionData.direction == CallDirection.INCOMING && sessionData.answerbuttonvisibility == Visibility.Visible && !sessionData.held)
                        {
                            toast.CallStatus = ACAUtility.ResourceStrings["String_Incoming_Call_From"].ToString();
                        }
                        else if (sessionData.direction == CallDirection.OUTGOING && sessionData.answerbuttonvisibility == Visibility.Hidden && sessionData.holdbuttonvisibility == Visibility.Hidden)
                        {
                            toast.CallStatus = ACAUtility.ResourceStrings["String_Outgoing_Call"].ToString();
                        }
                        else if (sessionData.holdbuttonvisibility == Visibility.Visible)
                        {
                            toast.CallStatus = ACAUtility.ResourceStrings["String_Answered"].ToString();
                        }
                        else if (sessionData.answerbuttonvisibility == Visibility.Visible && sessionData.held)
                        {
                            toast.CallStatus = ACAUtility.ResourceStrings["String_On_Hold"].ToString();
                        }

                        // A card with the same call ID already present means the newly built card
                        // is discarded, though the window is still shown; UpdateCallSession then
                        // finds the card just added and pushes sessionData into it.
                        if (GetCallToast(sessionData.callId) == null)
                        {
                            StackPanelCallToast.Children.Add(toast);
                            UpdateCallSession(sessionData);
                            toast.Focus();
                        }
                        MakeVisible();
                    }
                    catch
                    {
                    }
                };
            // Uses Loaded priority rather than Normal, again blocking until the card is added.
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Loaded, add);
            else
                add();
        }

        /// <summary>
        /// Off the UI thread this uses BeginInvoke, so the call returns before the window is
        /// hidden, unlike the blocking Invoke used elsewhere.
        /// </summary>
        public void CloseWindow()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
                {
                    try
                    {
                        if (instance == null)
                            return;
                        MakeInvisible();
                    }
                    catch
                    {
                    }
                }), null);
            }
            else
            {
                try
                {
                    if (instance == null)
                        return;
                    MakeInvisible();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when no card matches the call ID; the lookup marshals to the UI thread
        /// through GetCallToast.
        /// </summary>
        public void UpdateCallSession(CallSessionData sessionData)
        {
            UserControlCallToast toast = GetCallToast(sessionData.callId);
            if (toast != null)
            {
                toast.UpdateSession(sessionData);
            }
        }

        /// <summary>
        /// Returns false when no card matches the ID.
        /// </summary>
        public Boolean RemoveCallAppearance(ConnectionID connectionId)
        {
            Boolean callAppraranceFound = false;
            // The flag is written inside the lambda. Because Invoke is synchronous, the
            // returned value reflects the outcome.
            Action remove = () =>
                {
                    try
                    {
                        UserControlCallToast toast = GetCallToast(connectionId);
                        if (toast != null)
                        {
                            instance.StackPanelCallToast.Children.Remove(toast);
                            callAppraranceFound = true;

                            // The loop with an immediate break focuses only the first remaining
                            // call card, so hotkeys act on it next.
                            foreach (UserControlCallToast item in instance.StackPanelCallToast.Children.OfType<UserControlCallToast>())
                            {
                                item.Focus();
                                break;
                            }
                        }

                        // Runs even when nothing was removed; counts all children, so a remaining
                        // notification card keeps the window up.
                        if (StackPanelCallToast.Children.Count == 0)
                            CloseWindow();
                    }
                    catch
                    {
                    }
                };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Loaded, remove);
            else
                remove();

            return callAppraranceFound;
        }

        /// <summary>
        /// Off the UI thread it re-invokes itself and returns that result.
        /// </summary>
        public UserControlCallToast GetCallToast(ConnectionID connectionId)
        {
            if (!CheckAccess())
            {
                return (UserControlCallToast)Dispatcher.Invoke(new GetCallToastHandler(GetCallToast), DispatcherPriority.Normal, connectionId);
            }

            try
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    // Matches on the string form of Items[0] only, so IDs sharing a first item
                    // match even if later items differ; a null ID on either side never matches,
                    // and the first match wins.
                    if (item.CallId != null && connectionId != null && item.CallId.Items[0].ToString() == connectionId.Items[0].ToString())
                    {
                        return item;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the first call card that is answered, on hold or off hold, held by neither the
        /// card nor its session, and showing a hold button; null if none qualifies.
        /// </summary>
        public UserControlCallToast GetActiveCallToast()
        {
            UserControlCallToast activeCallToast = null;
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in instance.StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null)
                    {
                        if (item.CallStatus == ACAUtility.ResourceStrings["String_Answered"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_On_Hold"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_Off_Hold"].ToString())
                        {
                            if (!item.IsCallOnHold && !item.sessionData.held && item.sessionData.holdbuttonvisibility == Visibility.Visible)
                            {
                                activeCallToast = item;
                                break;
                            }
                        }
                    }
                }
            };

            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();

            return activeCallToast;
        }

        /// <summary>
        /// Answers only the card that has keyboard focus, shows an answer button and is not on
        /// hold; at most one card is acted on.
        /// </summary>
        public void AnswerCallFromHotKey()
        {
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null && item.sessionData.answerbuttonvisibility == Visibility.Visible && !item.IsCallOnHold && item.IsFocused)
                    {
                        item.AnswerCall();
                        return;
                    }
                }
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// HoldCall is sent to the focused call card, whatever its current state.
        /// </summary>
        public void HoldOffHoldFromHotKey()
        {
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null && item.IsFocused)
                    {
                        item.HoldCall();
                        return;
                    }
                }
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// Drops the call on the focused card only; nothing happens if no call card has focus.
        /// </summary>
        public void CallDropFromHotKey()
        {
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null && item.IsFocused)
                    {
                        item.DropCall();
                        return;
                    }
                }
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// Unlike the other hotkeys, transfer targets the active call from GetActiveCallToast
        /// rather than the focused card; inside the lambda that lookup already runs on the UI
        /// thread.
        /// </summary>
        public void CallTransferFromHotKey(String transferTo)
        {
            Action SetAction = () =>
            {
                UserControlCallToast activeCallToast = GetActiveCallToast();
                if (activeCallToast != null && activeCallToast.CallId != null)
                    activeCallToast.TransferCall(transferTo);
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// Re-anchors the window after each size change, so adding or removing cards keeps its
        /// bottom-right corner fixed.
        /// </summary>
        private void window_SizeChanged(object sender, RoutedEventArgs args)
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SizeChangedEventHandler(window_SizeChanged), sender, args);
            }
            else
            {
                try
                {
                    // For example a 1920-wide work area and a 400-wide window give Left = 1520.
                    instance.Left = System.Windows.SystemParameters.WorkArea.Width - instance.ActualWidth;
                    instance.Top = System.Windows.SystemParameters.WorkArea.Height - instance.ActualHeight;
                }
                catch { }
            }
        }

        private void window_Loaded(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Keyboard focus on the close control queues a spoken prompt on the thread pool so the UI
        /// thread does not wait for it.
        /// </summary>
        private void Close_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!buttonPressed)
                ThreadPool.QueueUserWorkItem(ACAUtility.PromptLow, new MessageTTS(ACAUtility.ResourceStrings["String_ButtonClose"].ToString(), "ScreenExit"));
            else
                buttonPressed = false;
        }

        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            buttonPressed = true;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Hovering pauses fading and the fade-out timer on notification cards only; call cards are
        /// not touched.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                foreach (UserControlNotificationToast item in StackPanelCallToast.Children.OfType<UserControlNotificationToast>())
                {
                    item.StopFade();
                    item.fadeOutTimer.Stop();
                }
            }
            catch
            {
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                foreach (UserControlNotificationToast item in StackPanelCallToast.Children.OfType<UserControlNotificationToast>())
                {
                    // Leaving the window restarts the fade on every notification card.
                    item.BeginFade();
                }
            }
            catch
            {
            }
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not down; the catch ignores that.
                DragMove();
            }
            catch
            {
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Blocks off-thread callers until every card has been removed.
        /// </summary>
        public void ClearAllToastsAndWindow()
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ClearAllToastsAndWindowHandler(ClearAllToastsAndWindow));
            }
            else
            {
                try
                {
                    // IDs and cards are copied into lists first because RemoveCallAppearance and
                    // CloseControl change Children, which must not change during enumeration.
                    List<ConnectionID> connectionIDs = new List<ConnectionID>();
                    foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                    {
                        if (item.CallId != null)
                        {
                            connectionIDs.Add(item.CallId);
                        }
                    }

                    foreach (ConnectionID id in connectionIDs)
                    {
                        // Removing the last call card when no notifications remain hides the
                        // window through CloseWindow on this same thread.
                        RemoveCallAppearance(id);
                    }

                    List<UserControlNotificationToast> userControls = new List<UserControlNotificationToast>();
                    foreach (UserControlNotificationToast item in StackPanelCallToast.Children.OfType<UserControlNotificationToast>())
                    {
                        userControls.Add(item);
                    }

                    for (int i = 0; i < userControls.Count; i++)
                    {
                        userControls[i].CloseControl();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Starts the conference if any call card offers the option, whether or not it has focus.
        /// </summary>
        public void AdHocConferenceFromHotKey()
        {
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null && item.ConferenceOptionAvailable)
                    {
                        InitiateAdHocConferenceCall();
                        return;
                    }
                }
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// The loop never breaks, so the last held card and the last connected unheld card are the
        /// ones passed on; the adapter is called only when both exist.
        /// </summary>
        public void InitiateAdHocConferenceCall()
        {
            ConnectionID heldCallId = null;
            ConnectionID activeCallId = null;
            Action SetAction = () =>
            {
                foreach (UserControlCallToast item in StackPanelCallToast.Children.OfType<UserControlCallToast>())
                {
                    if (item.CallId != null)
                    {
                        if (item.IsCallOnHold)
                        {
                            heldCallId = item.sessionData.callId;
                        }
                        else if (item.CallStatus == ACAUtility.ResourceStrings["String_Answered"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_On_Hold"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_Off_Hold"].ToString())
                        {
                            if (!item.IsCallOnHold && !item.sessionData.held)
                            {
                                activeCallId = item.sessionData.callId;
                            }
                        }
                    }
                }

                if (heldCallId != null && activeCallId != null)
                    MainWindow.Instance.Adapter.ConferenceCall(heldCallId, activeCallId);
            };
            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }

        /// <summary>
        /// Every card's conference button is hidden first, then shown only on the active card,
        /// which is the last qualifying one here rather than the first as in GetActiveCallToast.
        /// </summary>
        public void UpdateConferenceButtonVisibility()
        {
            int connectedCallCount = 0;
            UserControlCallToast activeCallToast = null;

            Action SetAction = () =>
                {
                    try
                    {
                        foreach (UserControlCallToast item in WindowCallToast.instance.StackPanelCallToast.Children.OfType<UserControlCallToast>())
                        {
                            item.ConferenceButtonVisibility(false);
                            if (item.CallId != null)
                            {
                                if (item.CallStatus == ACAUtility.ResourceStrings["String_Answered"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_On_Hold"].ToString() || item.CallStatus == ACAUtility.ResourceStrings["String_Off_Hold"].ToString())
                                {
                                    ++connectedCallCount;

                                    if (!item.IsCallOnHold && !item.sessionData.held && item.sessionData.holdbuttonvisibility == Visibility.Visible)
                                    {
                                        activeCallToast = item;
                                    }
                                }
                            }
                        }

                        if (activeCallToast != null)
                        {
                            // The button is shown only when more than one call is answered, on
                            // hold or off hold. For example, one held call plus one active call
                            // gives connectedCallCount = 2.
                            activeCallToast.ConferenceButtonVisibility(connectedCallCount > 1);
                        }

                    }
                    catch
                    {

                    }
                };

            if (!CheckAccess())
                Dispatcher.Invoke(DispatcherPriority.Normal, SetAction);
            else
                SetAction();
        }
    }
}
