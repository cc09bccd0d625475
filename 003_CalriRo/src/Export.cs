/*
 * Reads contacts and calendar appointments from Outlook through COM interop, using one application
 * object that the static constructor creates and both exports share. ExportContacts walks every
 * folder of the Contacts navigation module, keeps contact items that have a first or last name,
 * and maps them into an externalDirectoryContacts list, or returns null if the walk fails.
 * ExportAppointments empties a fixed CSV file, then appends a header and one line per
 * default-calendar item through WriteToFile, flattening text fields with ReplaceCommaLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace CalriRo
{
    internal class Export
    {
        /// <summary>
        /// Set once before either export runs; a failure while creating it surfaces as a type
        /// initialization exception on first use of Export.
        /// </summary>
        static Outlook._Application olapp;



        static Export()
        {
            // The cast throws if the created COM object does not implement the Outlook Application
            // interface.
            olapp = (Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));

        }

        public static externalDirectoryContacts ExportContacts()
        {
            Outlook.ContactsModule contactsModule;
            string contactName="";
            try
            {
                // Any exception here or in the mapping loop below reaches the outer catch, so the
                // caller gets null rather than a partial list.
                contactsModule = olapp.ActiveExplorer().NavigationPane.Modules.GetNavigationModule(Outlook.OlNavigationModuleType.olModuleContacts) as Outlook.ContactsModule;
                List<Outlook.ContactItem> lstIpoContacts = new List<Outlook.ContactItem>();

                if (contactsModule != null)
                {
                    foreach (Outlook.NavigationGroup group in contactsModule.NavigationGroups)
                    {
                        foreach (Outlook.NavigationFolder folder in group.NavigationFolders)
                        {
                            foreach (object item in folder.Folder.Items)
                            {
                                // This per-item try lets an unreadable item be skipped while the
                                // scan carries on with the rest of the folder.
                                try
                                {
                                    // contactName lives outside the loops, so it is reset here to
                                    // keep one contact's name from leaking into the next.
                                    contactName = "";
                                    if (item is Outlook.ContactItem)
                                    {
                                        Outlook.ContactItem contact = (Outlook.ContactItem)item;
                                        if (!String.IsNullOrEmpty(contact.FirstName))
                                        {
                                            contactName = contact.FirstName;
                                        }

                                        if (!String.IsNullOrEmpty(contact.LastName))
                                        {
                                            if (!String.IsNullOrEmpty(contactName))
                                                contactName += " " + contact.LastName;
                                            else
                                                contactName = contact.LastName;
                                        }

                                        // Only a non-empty combined name keeps the item: FirstName
                                        // "Ana" with LastName "Lee" gives "Ana Lee", LastName
                                        // "Lee" alone gives "Lee", and neither name drops it.
                                        if (!String.IsNullOrEmpty(contactName))
                                        {
                                            lstIpoContacts.Add(contact);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                    }
                }

                externalDirectoryContacts directoryContact = new externalDirectoryContacts();
                // The array is sized to the kept count, so index i always matches
                // lstIpoContacts[i].
                externalDirectoryContact[] arrContact = new externalDirectoryContact[lstIpoContacts.Count];
                for (int i = 0; i < lstIpoContacts.Count; i++)
                {
                    externalDirectoryContact obj = new externalDirectoryContact();
                    obj.contactType = ContactType.userContact;


                    // The combined name is rebuilt the same way as above and stored in firstName
                    // alone, e.g. "Ana Lee".
                    if (!String.IsNullOrEmpty(lstIpoContacts[i].FirstName))
                    {
                        obj.firstName = lstIpoContacts[i].FirstName;
                    }

                    if (!String.IsNullOrEmpty(lstIpoContacts[i].LastName))
                    {
                        if (!String.IsNullOrEmpty(obj.firstName))
                            obj.firstName += " " + lstIpoContacts[i].LastName;
                        else
                            obj.firstName = lstIpoContacts[i].LastName;
                    }

                    // Email1, Email2 and Email3 become the work, home and other emails, while the
                    // home telephone number is stored as otherPhone.
                    obj.workEmail = lstIpoContacts[i].Email1Address;
                    obj.workPhone = lstIpoContacts[i].BusinessTelephoneNumber;

                    obj.homeEmail = lstIpoContacts[i].Email2Address;

                    obj.mobilePhone = lstIpoContacts[i].MobileTelephoneNumber;

                    obj.otherEmail = lstIpoContacts[i].Email3Address;
                    obj.otherPhone = lstIpoContacts[i].HomeTelephoneNumber;

                    arrContact[i] = obj;
                }
                directoryContact.list = arrContact;
                return directoryContact;
            }
            catch (Exception ex)
            {

            }
            return null;
        }
        public static void ExportAppointments()
        {
            Outlook.MAPIFolder calFolder;
            try
            {
                StringBuilder sb;

                //Get the default calendar folder
                calFolder = olapp.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderCalendar);
                //Creating file (an earlier export is replaced, not appended to)
                File.WriteAllText("C:\\Outlook.csv", string.Empty);
                // The header names six columns, matching the six fields appended for each
                // appointment.
                WriteToFile("Start,End,Duration,Subject,Location,Body");
                foreach (Outlook.AppointmentItem olAppItm in calFolder.Items)
                {
                    sb = new StringBuilder();

                    sb.Append(olAppItm.Start.ToString() + ",");
                    sb.Append(olAppItm.End.ToString() + ",");
                    // Duration is the appointment length in minutes, while Start and End use the
                    // current culture's date format.
                    sb.Append(olAppItm.Duration.ToString() + ",");
                    // Null text fields become empty cells, so every row still has six columns.
                    sb.Append((olAppItm.Subject == null ? "" : ReplaceCommaLine(olAppItm.Subject)) + ",");
                    sb.Append((olAppItm.Location == null ? "" : ReplaceCommaLine(olAppItm.Location)) + ",");
                    sb.Append(olAppItm.Body == null ? "" : ReplaceCommaLine(olAppItm.Body));

                    WriteToFile(sb.ToString());
                }
                // Shown only after every item has been written.
                MessageBox.Show("Appointments exported to C:\\Outlook.csv", "Appointments Export", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown by WriteToFile, ends the export here; lines
                // already appended stay in the file.
                MessageBox.Show(ex.Message, "ExportAppointments");
            }



        }
        private static void WriteToFile(string StrLogData)
        {
            try
            {

                FileInfo flInfo = new FileInfo("C:\\Outlook.csv");
                // AppendText creates the file if it is absent; opening and closing it on each call
                // means every line is on disk before the next one is written.
                StreamWriter stWriter = flInfo.AppendText();
                stWriter.WriteLine(StrLogData);
                stWriter.Close();

            }
            catch (Exception)
            {
                // The export stops at the first failed line and reports it once.
                throw;
            }

        }


        private static string ReplaceCommaLine(string StrTemp)
        {
            // Only the CR LF pair and commas are replaced, so "a,b\r\nc" becomes "a b c" and
            // cannot split a CSV row or cell.
            return StrTemp.Replace("\r\n", " ").Replace(",", " ");

        }
    }
}
