using CalriRo.OfficeSmartTag;

namespace CalriRo
{
    /// <summary>
    /// Set-up work of the add-in at load.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Registers the Office smart tag shipped beside the add-in, which offers "Call" on phone
        /// numbers in Office documents and sends it to the add-in's command service. Registration
        /// writes to the machine's registry; without the rights to do so it does nothing.
        /// </summary>
        public static void InstallOutlookIntegrationComponents()
        {
            new SmartTagRegistration().Register();
        }
    }
}
