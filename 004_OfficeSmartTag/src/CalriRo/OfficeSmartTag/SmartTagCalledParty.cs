/*
 * Holds the single target of a call, either a person's name or a number. Setting one clears the
 * other, and Name falls back to the number when one is present.
 */
using System.Diagnostics;

namespace CalriRo.OfficeSmartTag
{
    public class SmartTagCalledParty
    {
        #region Fields

        private readonly string applicationName = string.Empty;

        private string name = string.Empty;
        private string number = string.Empty;

        #endregion

        #region Constructor/Destructor

        public SmartTagCalledParty(string appName)
        {
            this.applicationName = appName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gives an empty string if the current process cannot be queried.
        /// </summary>
        private static string ProcessName
        {
            get
            {
                var processName = string.Empty;

                try
                {
                    processName = Process.GetCurrentProcess().ProcessName;
                }
                catch
                {
                }

                return processName;
            }
        }



        /// <summary>
        /// The getter returns the number whenever it is non-empty, so after Number = "555" Name
        /// reports "555".
        /// </summary>
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Number))
                    return Number;

                return this.name;
            }

            // Setting a name clears the number, so the name is what Name reports and what is called.
            set
            {
                // The order matters: the Number setter clears name, so the name has to be assigned
                // afterwards.
                this.Number = string.Empty;
                this.name = value;
            }
        }

        public string Number
        {
            get { return this.number; }

            set
            {
                this.number = value;
                this.name = string.Empty;
            }
        }

        public bool HasContacts
        {
            get { return true; }
        }

        #endregion
    }
}
