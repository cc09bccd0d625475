using System;

namespace CalriRo
{
    /// <summary>
    /// Passes a WindowState to event handlers through the public field ws.
    /// </summary>
    public class WindowEventArgs:EventArgs
    {
        public WindowState ws;
        public WindowEventArgs(WindowState ws)
        {
            this.ws = ws;
        }
    }
}
