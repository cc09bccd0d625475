namespace CalriRo.Example
{
    using System;
    using Microsoft.Office.Tools.Outlook;

    /// <summary>
    /// Plays Outlook loading the add-in: creates ThisAddIn as the VSTO runtime does, runs its start
    /// (Initialize, the ribbon, Startup with the task pane and the command service), then shuts it down.
    /// Where WPF is missing (Mono) the start ends where the panel is created; the exception says so.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            Microsoft.Office.Interop.Outlook.Application outlook = new Microsoft.Office.Interop.Outlook.Application();
            ThisAddIn addIn = new ThisAddIn(new Factory(), null);
            Console.WriteLine("Outlook " + outlook.Version + " loads the add-in");
            int result = Run("Start", () => outlook.LoadAddIn(addIn));
            Console.WriteLine("Outlook quits (its stand-in shuts down the add-ins whose start finished)");
            return result + Run("Shutdown", outlook.Quit);
        }

        // Runs one step and reports how it ended.
        private static int Run(string step, Action action)
        {
            try
            {
                action();
                Console.WriteLine(step + ": done");
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(step + " stopped: " + ex.GetType().Name + ": " + ex.Message);
                Console.WriteLine(ex.StackTrace.Split('\n')[0]);
                return 1;
            }
        }
    }
}
