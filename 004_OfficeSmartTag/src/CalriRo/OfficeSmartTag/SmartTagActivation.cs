using System;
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
    }
}
