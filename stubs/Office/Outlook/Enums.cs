// Stand-in for Outlook's enumerations (Microsoft.Office.Interop.Outlook): the values the code uses, plus the
// kinds the stand-in needs for its own folders, items and address entries.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderCalendar,
        olFolderContacts,
        olFolderDrafts
    }

    public enum OlItemType
    {
        olMailItem,
        olAppointmentItem,
        olContactItem
    }

    public enum OlMeetingStatus
    {
        olMeeting = 1
    }

    public enum OlBodyFormat
    {
        olFormatRichText = 3
    }

    public enum OlUserPropertyType
    {
        olText
    }

    public enum OlAddressEntryUserType
    {
        olSmtpAddressEntry,
        olExchangeUserAddressEntry,
        olExchangeRemoteUserAddressEntry
    }

    public enum OlNavigationModuleType
    {
        olModuleContacts
    }
}
