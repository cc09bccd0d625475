using System;

namespace CalriRo
{
    /// <summary>
    /// Passes a WindowState to event handlers through the public field State.
    /// </summary>
    public class WindowEventArgs:EventArgs
    {
        public WindowState State;
        public WindowEventArgs(WindowState state)
        {
            this.State = state;
        }
    }
}
