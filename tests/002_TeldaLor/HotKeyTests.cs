namespace Clients.Tests.TeldaLor
{
    using System.Linq;
    using global::TeldaLor;
    using Xunit;

    /// <summary>
    /// The hot-key list as the Hot Keys page saves it and MainWindow reads it back at the next
    /// start: by position, since position i is the action MainWindow registers at index i.
    /// </summary>
    [Collection("TeldaLor settings")]
    public class HotKeyTests
    {
        #region Jobs

        [Fact]
        public void SavedHotKeysAreReadBackInTheirOrder()
        {
            var config = new HotkeyConfig();
            config.Hotkeys = new HotKeysList();
            config.Hotkeys.Keys.Add(new HotKeys("Answer", "A", true, true));
            config.Hotkeys.Keys.Add(new HotKeys("Hold", "F1", false, true));
            config.Save();
            try
            {
                HotKeysList saved = new HotkeyConfig().Hotkeys;
                Assert.Equal(new[] { "Answer", "Hold" }, saved.Keys.Select(k => k.Name));
                Assert.Equal(new[] { "A", "F1" }, saved.Keys.Select(k => k.Key));
                Assert.Equal(new[] { true, false }, saved.Keys.Select(k => k.Control));
                Assert.Equal(new[] { true, true }, saved.Keys.Select(k => k.Shift));
            }
            finally
            {
                config.Reset();
            }
        }

        #endregion
    }
}
