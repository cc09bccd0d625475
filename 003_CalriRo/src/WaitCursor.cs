using System;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// Shows the wait cursor over the whole application until disposed, then restores the cursor
    /// that was set before.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            this.previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = this.previousCursor;
        }
    }
}
