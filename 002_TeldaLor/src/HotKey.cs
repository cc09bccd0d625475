/*
 * Registers system-wide key combinations with Win32 and raises an event in the WPF application
 * when one is pressed, and stores the user's chosen bindings in settings. HotKey calls
 * RegisterHotKey for its window handle with its own hash code as id, then watches
 * ComponentDispatcher.ThreadPreprocessMessage for WM_HOTKEY messages carrying that id and passes
 * itself to HotKeyPressed subscribers. Dispose detaches the watcher and releases the combination.
 * HotKeysList keeps name-to-key bindings, and HotkeyConfig persists that list in binary form as a
 * user-scoped setting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Forms;

using Key = System.Windows.Input.Key;

namespace TeldaLor
{
    #region Win32 Hotkeys methods
    class HotKeyWinApi
    {
        /// <summary>
        /// The Win32 WM_HOTKEY message id, posted when a registered combination is pressed.
        /// </summary>
        public const int WmHotKey = 0x0312;
        /// <summary>
        /// WPF ModifierKeys flags share their values with the Win32 modifier flags, and Forms Keys
        /// values carry virtual-key codes, so both pass to user32 unconverted.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(
            IntPtr hWnd,
            int id,
            ModifierKeys fsModifiers,
            System.Windows.Forms.Keys vk
            );
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(
            IntPtr hWnd,
            int id
            );
    }
    #endregion

    #region HotKey

    /// <summary>
    /// HotKey helper which fires an Action when pressed. 
    /// </summary>
    public sealed class HotKey : IDisposable
    {
        #region constructors destructor;
        public HotKey(ModifierKeys modifierKeys, System.Windows.Forms.Keys key, Window window, String function) : this(modifierKeys, key, new WindowInteropHelper(window), function) { }
        public HotKey(ModifierKeys modifierKeys, System.Windows.Forms.Keys key, WindowInteropHelper window, String function) : this(modifierKeys, key, window.Handle, function) { }
        /// <summary>
        /// Registration happens in the constructor, so a combination that is already taken makes
        /// construction throw ApplicationException. This overload leaves FunctionId null.
        /// </summary>
        public HotKey(ModifierKeys modifierKeys, System.Windows.Forms.Keys key, IntPtr windowHandle)
        {

            Key = key;
            KeyModifier = modifierKeys;
            _id = this.GetHashCode();
            _handle = windowHandle;
            this.RegisterHotKey();
            ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
        }

        /// <summary>
        /// FunctionId lets one HotKeyPressed handler tell keys apart. The window handle is taken
        /// once here, and the watcher is attached to the constructing thread's ComponentDispatcher.
        /// </summary>
        public HotKey(ModifierKeys modifierKeys, System.Windows.Forms.Keys key, IntPtr windowHandle, String function)
        {

            Key = key;
            KeyModifier = modifierKeys;
            _id = this.GetHashCode();
            _handle = windowHandle;
            FunctionId = function;
            this.RegisterHotKey();
            ComponentDispatcher.ThreadPreprocessMessage += ThreadPreprocessMessageMethod;
        }
        ~HotKey()
        {
            Dispose();
        }
        #endregion
        

        #region public members
        public event Action<HotKey> HotKeyPressed;


        /// <summary>
        /// Changing Key or KeyModifier alone does not touch the registration; RegisterHotKey must
        /// be called again to apply the change.
        /// </summary>
        public Keys Key
        {
            get;
            set;
        }

        public ModifierKeys KeyModifier
        {
            get;
            set;
        }

        public String FunctionId
        {
            get;
            set;
        }

        public void RegisterHotKey()
        {
            // Clear previously registered hotkey
            if (this.Key == System.Windows.Forms.Keys.None)
            {
                // With Key set to None nothing new is registered, and any earlier registration is
                // left in place.
                return;
            }
            // The old registration is released first, so the previous combination stops firing
            // once new keys are registered under the same id.
            if (this._isKeyRegistered)
            {
                UnregisterHotKey();
            }
            _isKeyRegistered = HotKeyWinApi.RegisterHotKey(_handle, _id, KeyModifier, Key);
            if (!_isKeyRegistered)
            {
                throw new ApplicationException("Hotkey already in use");
            }
        }

        public void UnregisterHotKey()
        {
            // Clear previously registered hotkey
            try
            {
                // The flag becomes false only when user32 reports success, so a failed release
                // still counts as registered.
                _isKeyRegistered = !HotKeyWinApi.UnregisterHotKey(_handle, _id);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

        public void Dispose()
        {
            try
            {
                // Detaching from ComponentDispatcher first stops messages reaching this instance
                // while the key is released; errors are written to the console and not thrown.
                ComponentDispatcher.ThreadPreprocessMessage -= ThreadPreprocessMessageMethod;
                UnregisterHotKey();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
        #endregion
        #region private instance fields

        private readonly int _id;
        private bool _isKeyRegistered;
        private readonly IntPtr _handle;
        #endregion
        #region private functions

        private void ThreadPreprocessMessageMethod(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
            // Messages already handled by an earlier filter are skipped, and a match is marked
            // handled so later filters ignore it. wParam carries the id given at registration,
            // which separates this hotkey from others on the same thread.
            if (!handled)
            {
                if (msg.message == HotKeyWinApi.WmHotKey && (int)msg.wParam == _id)
                {
                    OnHotKeyPressed();
                    handled = true;
                }
            }
        }

        private void OnHotKeyPressed()
        {
            if (HotKeyPressed != null)
            {
                // The sender passed is this HotKey, so handlers can read its FunctionId, Key and
                // KeyModifier.
                HotKeyPressed.Invoke(this);
            }
        }
        #endregion

    }
    #endregion

    #region Serialization/Deserialization
    /// <summary>
    /// A stored binding: a name, the key as text, and the Control and Shift flags. It is
    /// Serializable so HotkeyConfig can store lists of it in binary form.
    /// </summary>
    [Serializable]
    public class HotKeys
    {
        public string Name
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }

        public bool Control
        {
            get;
            set;
        }

        public bool Shift
        {
            get;
            set;
        }

        public HotKeys(string name, string key, bool control, bool shift)
        {
            Name = name;
            Key = key;
            Control = control;
            Shift = shift;
        }
    }
    [Serializable]
    public class HotKeysList
    {

        private List<HotKeys> keys;
        public List<HotKeys> Keys
        {
            get { return keys; }
            set { keys = value; }
        }

        public HotKeysList()
        {
            keys = new List<HotKeys>();
        }

        /// <summary>
        /// A key combination used by another name is taken from that entry (the "none" key may be
        /// shared); a name that already exists has its binding replaced with the new one.
        /// </summary>
        public void AddKey(string name, string key, bool control, bool shift)
        {
           
           // Only the first conflicting entry is removed; the break is needed because removing
           // from the list inside its foreach would make the next step throw
           // InvalidOperationException.
           foreach (var hotKeys in keys)
            {
                if ((key != ACAUtility.ResourceStrings["String_HotKeyNone"].ToString()) && key == hotKeys.Key && control == hotKeys.Control && shift == hotKeys.Shift)
                {
                    if (hotKeys.Name != name)
                    {
                        keys.Remove(hotKeys);
                        break;
                    }
                }
            }
            // An entry with the same name is updated in place and the method ends; only a new name
            // is appended.
            foreach (var hotKeys in keys)
            {
                if(hotKeys.Name == name)
                {
                    hotKeys.Key = key;
                    hotKeys.Control = control;
                    hotKeys.Shift = shift;
                    return;
                }
            }
            keys.Add(new HotKeys(name, key, control, shift));
        }
    }
    #endregion

    #region Applicaion settings

    internal sealed class HotkeyConfig : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// Stored per user in binary form, which the Serializable attributes on HotKeysList and
        /// HotKeys allow.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsSerializeAsAttribute(global::System.Configuration.SettingsSerializeAs.Binary)]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public HotKeysList Hotkeys
        {
            get
            {
                return ((HotKeysList)(this["Hotkeys"]));
            }
            set
            {
                this["Hotkeys"] = value;
            }
        }
    }
    #endregion
}
