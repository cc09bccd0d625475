/*
 * Collects a phone number or in-call key presses from mouse clicks and keyboard input, keeps the
 * full entry in a StringBuilder and shows only its last 14 characters through the DisplayText
 * dependency property. Mouse handlers drive each key's hover and pressed overlays through SetKey.
 * When touch tones are on and a call is active, SetKey also sends the pressed key to the call
 * through UserControlMain's Adapter. FadeInDTMFKeyPad resets the entry and the touch-tone option
 * on each opening. CallAction fades the control out and raises OnClickCall with the full entry;
 * FadeOutDTMFKeyPad hands focus back to the home tab.
 */
namespace CalriRo
{
	using System;
	using System.Linq.Expressions;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Shapes;

	public partial class UserControlDTMFKeyPad : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Length in milliseconds of both the fade-in and fade-out opacity animations.
		/// </summary>
		private const double DTMFFade = 175.0;
		/// <summary>
		/// DisplayDigits shows only this many trailing characters; the full entry stays in
		/// userInputText.
		/// </summary>
		private const int MAX_DISPLAYABLE_DIGITS = 14;

		/// <summary>
		/// Paired with a display character in every DigitAction call; Plus is only produced by the
		/// keyboard handler.
		/// </summary>
		public enum SessionDigit
		{
			Zero,
			One,
			Two,
			Three,
			Four,
			Five,
			Six,
			Seven,
			Eight,
			Nine,
			Star,
			Pound,
			Plus
		}

		/// <summary>
		/// Normal hides both overlays of a key, Focused shows the hover light, and Pushed shows the
		/// pressed overlay.
		/// </summary>
		public enum KeyPadState
		{
			Normal,
			Focused,
			Pushed
		}

		/// <summary>
		/// Passed to FadeInDTMFKeyPad; only DialPad enables the keyboard's Backspace, Return and
		/// leading plus.
		/// </summary>
		public enum DialMode
		{
			KeyPad,
			DialPad
		}

		/// <summary>
		/// Full entry, never truncated; it is cleared on every fade-in.
		/// </summary>
		private StringBuilder userInputText = new StringBuilder();
		/// <summary>
		/// Written only when CallAction actually raises OnClickCall; RedialAction copies it back
		/// into the entry.
		/// </summary>
		private string lastDialed = string.Empty;
		/// <summary>
		/// Only FadeInDTMFKeyPad writes this, and the keyboard handler reads it.
		/// </summary>
		public static readonly DependencyProperty IsDialPadModeProperty = DependencyProperty.Register("IsDialPadMode", typeof(bool), typeof(UserControlDTMFKeyPad), new PropertyMetadata(false));

		public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register("DisplayText", typeof(string), typeof(UserControlDTMFKeyPad), new PropertyMetadata(string.Empty));

		private bool IsDialPadMode
		{
			get
			{
				return (bool)this.GetValue(IsDialPadModeProperty);
			}
			set
			{
				this.SetValue(IsDialPadModeProperty, value);
			}
		}

		public string DisplayText
		{
			get
			{
				return (string)this.GetValue(DisplayTextProperty);
			}
			set
			{
				this.SetValue(DisplayTextProperty, value);
			}
		}

		/// <summary>
		/// Builds a new string from the builder on every read.
		/// </summary>
		private string UserInputText
		{
			get
			{
				return Convert.ToString(userInputText);
			}
		}

		private bool touchTonesEnabled = false;

		/// <summary>
		/// Turning tones on hides Redial, Call and Backspace so only sendable keys remain, and dims
		/// the call area; turning them off restores the keys and rebuilds the green gradient.
		/// </summary>
		public bool TouchTonesEnabled
		{
			get
			{
				return this.touchTonesEnabled;
			}
			set
			{
				this.touchTonesEnabled = value;
				if (touchTonesEnabled)
				{
					keyRedial.Visibility = Visibility.Hidden;
					keyCall.Visibility = Visibility.Hidden;
					keyBackspace.Visibility = Visibility.Hidden;
					// Cloned so that setting the opacity below changes only this copy, not the
					// brush the inlay area still uses.
					call_icon_area_green_bg.Fill = dtmf_key_area_inlay_bg.Fill.Clone();
					call_icon_area_green_bg.Fill.Opacity = 0.05;
				}
				else
				{
					keyRedial.Visibility = Visibility.Visible;
					keyCall.Visibility = Visibility.Visible;
					keyBackspace.Visibility = Visibility.Visible;
					GradientStopCollection gradientStops = new System.Windows.Media.GradientStopCollection();
					gradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Brushes.Black.Color, 1.0));
					gradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb((byte)91, (byte)185, (byte)71), 0.0));
					call_icon_area_green_bg.Fill = new System.Windows.Media.LinearGradientBrush(gradientStops) { EndPoint = new System.Windows.Point(0.50200001001358032, 1.7349998950958252), StartPoint = new System.Windows.Point(0.49699997901916504, -0.32799980044364929) };
				}
			}
		}

		public event EventHandler<DataEventArgs<string>> OnClickCall;

		/// <summary>
		/// DataContext is the control itself so XAML bindings resolve DisplayText; Focusable lets
		/// GrabKeyboardFocus put keyboard focus on dtmf_keypad.
		/// </summary>
		public UserControlDTMFKeyPad()
		{
			this.InitializeComponent();
			this.DataContext = this;

			Panel.SetZIndex(this, 10);
			dtmf_keypad.Focusable = true;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Takes the property name from a lambda such as () =&gt; DisplayText; any body that is not
		/// a plain member access makes the cast throw.
		/// </summary>
		public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
		{
			NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
		}

		public void NotifyOfPropertyChange(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Sets the mode before showing the control, then restarts the fade from 0, empties the
		/// entry and display, takes keyboard focus and resets the touch-tone checkbox.
		/// </summary>
		public void FadeInDTMFKeyPad(DialMode mode)
		{
			IsDialPadMode = mode == DialMode.DialPad;
			this.Visibility = Visibility.Visible;
			this.BeginAnimation(OpacityProperty, new DoubleAnimation { From = 0.0, To = 1.0, Duration = new Duration(TimeSpan.FromMilliseconds(DTMFFade)) });
			userInputText.Clear();
			DisplayDigits();
			GrabKeyboardFocus();
			ShowTouchTonesOption();
		}

		/// <summary>
		/// The checkbox is shown only while the main control's active call control is visible; with
		/// no active call control its visibility stays as it was. Either way it is unchecked and
		/// tones are turned off.
		/// </summary>
		private void ShowTouchTonesOption()
		{
			if (UserControlMain.GetInstance() != null && UserControlMain.GetInstance().activeCallControl != null)
			{
				if (UserControlMain.GetInstance().activeCallControl.Visibility == System.Windows.Visibility.Visible)
				{
					this.chkBoxSelectTouchTones.Visibility = Visibility.Visible;
				}
				else
				{
					this.chkBoxSelectTouchTones.Visibility = Visibility.Hidden;
				}
			}

			// Unchecks CheckBox option upon opening dialpad on different call
			this.chkBoxSelectTouchTones.IsChecked = false;
			this.TouchTonesEnabled = false;
		}

		/// <summary>
		/// The visibility check keeps repeated closes from restarting the animation or moving focus
		/// to the home tab again.
		/// </summary>
		public void FadeOutDTMFKeyPad()
		{
			if (this.Visibility == Visibility.Visible)
			{
				this.BeginAnimation(OpacityProperty, new DoubleAnimation { From = 1.0, To = 0.0, Duration = new Duration(TimeSpan.FromMilliseconds(DTMFFade)) });
				this.Visibility = Visibility.Collapsed;
				UserControlMain.GetInstance().SetHomeTabFocus(this.Visibility);
			}
		}

		/// <summary>
		/// Focus is taken first; if dtmf_keypad still lacks focus, no key is lit. Grid names map to
		/// the key ids that SetKey appends to its overlay names.
		/// </summary>
		private void KeyPadMouseEnter(object sender, MouseEventArgs e)
		{
			GrabKeyboardFocus();

			if (!dtmf_keypad.IsFocused)
			{ return; }

			Grid key = sender as Grid;
			if (key != null)
			{
				switch (key.Name)
				{
					case ("key0"): SetKey("0", KeyPadState.Focused); break;
					case ("key1"): SetKey("1", KeyPadState.Focused); break;
					case ("key2"): SetKey("2", KeyPadState.Focused); break;
					case ("key3"): SetKey("3", KeyPadState.Focused); break;
					case ("key4"): SetKey("4", KeyPadState.Focused); break;
					case ("key5"): SetKey("5", KeyPadState.Focused); break;
					case ("key6"): SetKey("6", KeyPadState.Focused); break;
					case ("key7"): SetKey("7", KeyPadState.Focused); break;
					case ("key8"): SetKey("8", KeyPadState.Focused); break;
					case ("key9"): SetKey("9", KeyPadState.Focused); break;
					case ("keyBackspace"): SetKey("Backspace", KeyPadState.Focused); break;
					case ("keyCall"): SetKey("Call", KeyPadState.Focused); break;
					case ("keyClose"): SetKey("Close", KeyPadState.Focused); break;
					case ("keyRedial"): SetKey("Redial", KeyPadState.Focused); break;
					case ("keySharp"): SetKey("Sharp", KeyPadState.Focused); break;
					case ("keyStar"): SetKey("Star", KeyPadState.Focused); break;
				}
			}
		}

		/// <summary>
		/// Leaving any key resets all sixteen keys, not just the one that was left.
		/// </summary>
		private void KeyPadMouseLeave(object sender, MouseEventArgs e)
		{
			ClearKeyPadStates();
		}

		/// <summary>
		/// Shows the pressed overlay; SetKey also sends the touch tone here, at press time, not on
		/// release.
		/// </summary>
		private void KeyPadMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!dtmf_keypad.IsFocused)
			{ return; }

			Grid key = sender as Grid;
			if (key != null)
			{
				switch (key.Name)
				{
					case ("key0"): SetKey("0", KeyPadState.Pushed); break;
					case ("key1"): SetKey("1", KeyPadState.Pushed); break;
					case ("key2"): SetKey("2", KeyPadState.Pushed); break;
					case ("key3"): SetKey("3", KeyPadState.Pushed); break;
					case ("key4"): SetKey("4", KeyPadState.Pushed); break;
					case ("key5"): SetKey("5", KeyPadState.Pushed); break;
					case ("key6"): SetKey("6", KeyPadState.Pushed); break;
					case ("key7"): SetKey("7", KeyPadState.Pushed); break;
					case ("key8"): SetKey("8", KeyPadState.Pushed); break;
					case ("key9"): SetKey("9", KeyPadState.Pushed); break;
					case ("keyBackspace"): SetKey("Backspace", KeyPadState.Pushed); break;
					case ("keyCall"): SetKey("Call", KeyPadState.Pushed); break;
					case ("keyClose"): SetKey("Close", KeyPadState.Pushed); break;
					case ("keyRedial"): SetKey("Redial", KeyPadState.Pushed); break;
					case ("keySharp"): SetKey("Sharp", KeyPadState.Pushed); break;
					case ("keyStar"): SetKey("Star", KeyPadState.Pushed); break;
				}
			}
		}

		/// <summary>
		/// A key acts only if its pressed overlay is still visible, which requires that the press
		/// began on that key and no mouse-leave reset it. For example, pressing on 5 and releasing
		/// over 6 does nothing. Afterwards all states are cleared and the hover light is reapplied
		/// to the key under the pointer.
		/// </summary>
		private void KeyPadMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			GrabKeyboardFocus();

			Grid key = sender as Grid;
			if (key != null)
			{
				switch (key.Name)
				{
					case ("key0"):
						if (mouseLeftButtonDown0.Visibility != Visibility.Visible) { break; }
						DigitAction("0", SessionDigit.Zero); break;
					case ("key1"):
						if (mouseLeftButtonDown1.Visibility != Visibility.Visible) { break; }
						DigitAction("1", SessionDigit.One); break;
					case ("key2"):
						if (mouseLeftButtonDown2.Visibility != Visibility.Visible) { break; }
						DigitAction("2", SessionDigit.Two); break;
					case ("key3"):
						if (mouseLeftButtonDown3.Visibility != Visibility.Visible) { break; }
						DigitAction("3", SessionDigit.Three); break;
					case ("key4"):
						if (mouseLeftButtonDown4.Visibility != Visibility.Visible) { break; }
						DigitAction("4", SessionDigit.Four); break;
					case ("key5"):
						if (mouseLeftButtonDown5.Visibility != Visibility.Visible) { break; }
						DigitAction("5", SessionDigit.Five); break;
					case ("key6"):
						if (mouseLeftButtonDown6.Visibility != Visibility.Visible) { break; }
						DigitAction("6", SessionDigit.Six); break;
					case ("key7"):
						if (mouseLeftButtonDown7.Visibility != Visibility.Visible) { break; }
						DigitAction("7", SessionDigit.Seven); break;
					case ("key8"):
						if (mouseLeftButtonDown8.Visibility != Visibility.Visible) { break; }
						DigitAction("8", SessionDigit.Eight); break;
					case ("key9"):
						if (mouseLeftButtonDown9.Visibility != Visibility.Visible) { break; }
						DigitAction("9", SessionDigit.Nine); break;
					case ("keySharp"):
						if (mouseLeftButtonDownSharp.Visibility != Visibility.Visible) { break; }
						DigitAction("#", SessionDigit.Pound); break;
					case ("keyStar"):
						if (mouseLeftButtonDownStar.Visibility != Visibility.Visible) { break; }
						DigitAction("*", SessionDigit.Star); break;
					case ("keyBackspace"):
						if (mouseLeftButtonDownBackspace.Visibility != Visibility.Visible) { break; }
						BackspaceAction(); break;
					case ("keyCall"):
						if (mouseLeftButtonDownCall.Visibility != Visibility.Visible) { break; }
						CallAction(); break;
					case ("keyClose"):
						if (mouseLeftButtonDownClose.Visibility != Visibility.Visible) { break; }
						CloseAction(); break;
					case ("keyRedial"):
						if (mouseLeftButtonDownRedial.Visibility != Visibility.Visible) { break; }
						RedialAction(); break;
				}
			}

			ClearKeyPadStates();
			KeyPadMouseEnter(sender, e);
		}

		/// <summary>
		/// Escape always closes. Backspace, Return and plus work only in dial pad mode.
		/// Shift+Return redials and a plain Return calls. Shift+3 gives # and Shift+8 gives *,
		/// while 3 and 8 with other modifiers do nothing. Keyboard digits only update the display;
		/// tones are sent only from SetKey.
		/// </summary>
		private void dtmf_keypad_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case (Key.Back): { if (IsDialPadMode) { BackspaceAction(); } break; }
				case (Key.Escape): { CloseAction(); break; }
				case (Key.Return):
					{
						if (IsDialPadMode)
						{
							if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
							{ RedialAction(); }
							else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
							{ CallAction(); }
						}
						break;
					}
				case (Key.D0):
				case (Key.NumPad0):
					{ DigitAction("0", SessionDigit.Zero); break; }
				case (Key.D1):
				case (Key.NumPad1):
					{ DigitAction("1", SessionDigit.One); break; }
				case (Key.D2):
				case (Key.NumPad2):
					{ DigitAction("2", SessionDigit.Two); break; }
				case (Key.D3):
				case (Key.NumPad3):
					{
						if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
						{ DigitAction("#", SessionDigit.Pound); }
						else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
						{ DigitAction("3", SessionDigit.Three); }
						break;
					}
				case (Key.D4):
				case (Key.NumPad4):
					{ DigitAction("4", SessionDigit.Four); break; }
				case (Key.D5):
				case (Key.NumPad5):
					{ DigitAction("5", SessionDigit.Five); break; }
				case (Key.D6):
				case (Key.NumPad6):
					{ DigitAction("6", SessionDigit.Six); break; }
				case (Key.D7):
				case (Key.NumPad7):
					{ DigitAction("7", SessionDigit.Seven); break; }
				case (Key.D8):
				case (Key.NumPad8):
					{
						if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
						{ DigitAction("*", SessionDigit.Star); }
						else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
						{ DigitAction("8", SessionDigit.Eight); }
						break;
					}
				case (Key.D9):
				case (Key.NumPad9):
					{ DigitAction("9", SessionDigit.Nine); break; }
				case (Key.OemPlus):
				case (Key.Add):
					{
						// Plus is accepted only as the first character of the entry.
						if (IsDialPadMode && String.IsNullOrWhiteSpace(DisplayText))
						{ DigitAction("+", SessionDigit.Plus); }
						break;
					}
				case (Key.Multiply): { DigitAction("*", SessionDigit.Star); break; }
				case (Key.Left):
				case (Key.Up):
				case (Key.Right):
				case (Key.Down):
					{
						// These keys dismiss the keypad by default, we need to supress that because we don't want the hotkeys to end the call when it is just closing the keypad.
						e.Handled = true;
						break;
					}
			}
		}

		/// <summary>
		/// A dimmed keypad shows that key presses no longer reach it.
		/// </summary>
		private void dtmf_keypad_LostFocus(object sender, RoutedEventArgs e)
		{
			dtmf_keypad.Opacity = 0.7;
		}

		/// <summary>
		/// The LostFocus handler is detached while focus moves so that shuffling focus inside this
		/// call cannot dim the keypad, then reattached for later focus losses.
		/// </summary>
		private void GrabKeyboardFocus()
		{
			dtmf_keypad.Opacity = 1.0;
			dtmf_keypad.LostFocus -= dtmf_keypad_LostFocus;
			System.Windows.Input.Keyboard.Focus(dtmf_keypad);
			dtmf_keypad.LostFocus += dtmf_keypad_LostFocus;
			dtmf_keypad.Focus();
		}

		/// <summary>
		/// The entry holds only digits, *, # and +, so a non-blank display means at least one
		/// character to remove. With 16 characters, removing one brings back a hidden leading
		/// character, because 15 exceeds 14 and the last 14 are shown.
		/// </summary>
		private void BackspaceAction()
		{
			if (!String.IsNullOrWhiteSpace(DisplayText))
			{
				userInputText.Remove(UserInputText.Length - 1, 1);
				DisplayDigits();
			}
		}

		/// <summary>
		/// The keypad closes even when the entry is empty or nobody is subscribed; only a non-empty
		/// entry with a subscriber is recorded for redial and sent.
		/// </summary>
		private void CallAction()
		{
			FadeOutDTMFKeyPad();
			if (OnClickCall != null && !String.IsNullOrWhiteSpace(DisplayText))
			{
				lastDialed = UserInputText;
				OnClickCall(this, new DataEventArgs<string>(UserInputText));
			}
		}

		public void CloseAction()
		{
			FadeOutDTMFKeyPad();
		}

		private void DigitAction(string displayDigit, SessionDigit sessionDigit)
		{
			userInputText.Append(displayDigit);
			DisplayDigits();
		}

		/// <summary>
		/// Replaces the entry with the last number called but does not call. With no prior call,
		/// the entry becomes empty.
		/// </summary>
		private void RedialAction()
		{
			userInputText.Clear();
			userInputText.Append(lastDialed);
			DisplayDigits();
		}

		/// <summary>
		/// Example: with 16 characters the display shows Substring(2), so the first two are hidden.
		/// With 14 or fewer the entry is shown as is.
		/// </summary>
		private void DisplayDigits()
		{
			DisplayText = (UserInputText.Length > MAX_DISPLAYABLE_DIGITS) ? UserInputText.Substring(UserInputText.Length - MAX_DISPLAYABLE_DIGITS) : UserInputText;
			// Notify the UI that there is a new Display Text value available.
			NotifyOfPropertyChange(() => DisplayText);
		}

		/// <summary>
		/// Covers every key id the mouse handlers use, so no overlay stays lit.
		/// </summary>
		private void ClearKeyPadStates()
		{
			SetKey("0", KeyPadState.Normal);
			SetKey("1", KeyPadState.Normal);
			SetKey("2", KeyPadState.Normal);
			SetKey("3", KeyPadState.Normal);
			SetKey("4", KeyPadState.Normal);
			SetKey("5", KeyPadState.Normal);
			SetKey("6", KeyPadState.Normal);
			SetKey("7", KeyPadState.Normal);
			SetKey("8", KeyPadState.Normal);
			SetKey("9", KeyPadState.Normal);
			SetKey("Backspace", KeyPadState.Normal);
			SetKey("Call", KeyPadState.Normal);
			SetKey("Close", KeyPadState.Normal);
			SetKey("Redial", KeyPadState.Normal);
			SetKey("Sharp", KeyPadState.Normal);
			SetKey("Star", KeyPadState.Normal);
		}

		/// <summary>
		/// Each key id needs two named Rectangles in the XAML: "mouseEnter" plus the id and
		/// "mouseLeftButtonDown" plus the id.
		/// </summary>
		private void SetKey(string keyId, KeyPadState state)
		{
			Rectangle focusLight = (Rectangle)dtmf_keypad.FindName("mouseEnter" + keyId);
			Rectangle pushedButton = (Rectangle)dtmf_keypad.FindName("mouseLeftButtonDown" + keyId);

			switch (state)
			{
				case (KeyPadState.Normal):
					{
						focusLight.Visibility = Visibility.Collapsed;
						pushedButton.Visibility = Visibility.Collapsed;
						break;
					}
				case (KeyPadState.Focused):
					{
						focusLight.Visibility = Visibility.Visible;
						pushedButton.Visibility = Visibility.Collapsed;
						break;
					}
				case (KeyPadState.Pushed):
					{
						focusLight.Visibility = Visibility.Collapsed;
						if (pushedButton != null)
						{ pushedButton.Visibility = Visibility.Visible; }
						break;
					}
			}

			// A tone is sent only when the main control has an adapter and an active call with
			// call data, and tones are enabled. Star and Sharp become * and #, Close is skipped,
			// and every other id is passed unchanged with the call's connectionId.
			if (state == KeyPadState.Pushed)
			{
				if (UserControlMain.GetInstance().Adapter != null && UserControlMain.GetInstance().activeCallControl != null)
				{
					if (keyId == "Star")
						keyId = "*";

					if (keyId == "Sharp")
						keyId = "#";

					if (UserControlMain.GetInstance().activeCallControl != null
						&& UserControlMain.GetInstance().activeCallControl.CallData != null
						&& keyId != "Close" && this.TouchTonesEnabled)
						UserControlMain.GetInstance().Adapter.SendDTMFDigit(
							UserControlMain.GetInstance().activeCallControl.CallData.connectionId,
							keyId);
				}
			}
		}

		/// <summary>
		/// Restores full opacity, undoing the dimming that LostFocus applies when the checkbox
		/// takes focus, and mirrors the checked state into TouchTonesEnabled.
		/// </summary>
		private void chkBoxSelectTouchTones_Checked(object sender, RoutedEventArgs e)
		{
			dtmf_keypad.Opacity = 1.0;
			if (this.chkBoxSelectTouchTones.IsChecked.Value)
				this.TouchTonesEnabled = true;
			else
				this.TouchTonesEnabled = false;
		}

		/// <summary>
		/// Does the same as the Checked handler for the unchecked transition.
		/// </summary>
		private void chkBoxSelectTouchTones_Unchecked(object sender, RoutedEventArgs e)
		{
			dtmf_keypad.Opacity = 1.0;
			if (!this.chkBoxSelectTouchTones.IsChecked.Value)
				this.TouchTonesEnabled = false;
			else
				this.TouchTonesEnabled = true;
		}

		/// <summary>
		/// Focus is queued at Render priority so it runs after the code that changed visibility has
		/// finished. This happens only when the home tab is selected.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.Visibility == Visibility.Visible)
			{
				if (UserControlMain.GetInstance().HomeTab.IsSelected)
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						Keyboard.Focus(digits);
					}), System.Windows.Threading.DispatcherPriority.Render);
				}
			}
		}
	}
}
