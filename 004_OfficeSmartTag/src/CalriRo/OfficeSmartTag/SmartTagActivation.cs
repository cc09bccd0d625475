using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.SmartTag;

namespace CalriRo.OfficeSmartTag
{
    /// <summary>
    /// Base for the action and recognizer; both check Active before doing any work, so a failure
    /// here silently disables the tag.
    /// </summary>
    public class SmartTagActivation
    {
        #region Constructor

        public SmartTagActivation()
        {
            try
            {
                SmartTagAction.LogToFile("SmartTagActivation");
                this.Active = true;
            }
            catch (Exception ex)
            {
                SmartTagAction.LogToFile("SmartTagActivation " + ex.ToString());
            }
        }
        #endregion

        public bool Active { get; private set; }

        #region COM registration

        /// <summary>
        /// Run by COM registration (regasm, or an installer registering the assembly) for the action and
        /// for the recognizer: writes the smart tag keys Office looks for, with the COM class keys.
        /// </summary>
        [ComRegisterFunction]
        private static void ComRegister(Type type)
        {
            if (new SmartTagRegistration().Register() != 0)
                throw new InvalidOperationException("The smart tag could not be registered, see log.txt.");
        }

        /// <summary>
        /// Run by COM unregistration for the action and for the recognizer: removes those keys again.
        /// </summary>
        [ComUnregisterFunction]
        private static void ComUnregister(Type type)
        {
            if (new SmartTagRegistration().UnRegister() != 0)
                throw new InvalidOperationException("The smart tag could not be unregistered, see log.txt.");
        }

        #endregion
    }
}
