/*
 * Acts as the COM smart tag action that Office queries for verb counts, IDs, names and captions,
 * and that it invokes when a verb is chosen. Verb IDs fall into two ranges: 1 is the number verb
 * of the collaboration tag, and 11 to 23 are the persona-name verbs. Both caption requests and
 * invocations copy the tagged text into one SmartTagCalledParty. An invocation then sends a "Call"
 * command over a WCF named-pipe proxy that is shared statically by every instance.
 * SmartTagInitialize must run before captions or verbs are handled, because it creates the called
 * party; until then those paths throw and their catch blocks swallow the error.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using System.Threading;
using CalriRo.OfficeSmartTag.Properties;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Win32;

namespace CalriRo.OfficeSmartTag
{
    // replace hossle associated with Smart Tag XML Loader with a new Smart Tag processor using C#
    [ProgId("CalriRo.OfficeSmartTagAction"), ComVisible(true), Guid("ED5DF8FD-09A8-45F7-AEBE-25196B0E69B9")]
    public class SmartTagAction : SmartTagActivation, ISmartTagAction, ISmartTagAction2
    {
        #region Fields

        //start, call and explore are nolonger use this but is sed to communicate with plugin.

        private static Uri ServiceUri;
        private static String PipeName;
        private static System.ServiceModel.EndpointAddress ServiceAddress;
        /// <summary>
        /// Static and shared. Each new SmartTagAction replaces it, and MenuItemHandler replaces it
        /// again whenever the channel is faulted.
        /// </summary>
        private static IOutProcCommandService ServiceProxy;

        public static string localisedCallString; //keep track of language locality string has chnages every language
        /// <summary>
        /// Only iMInJapan assigns it, and only to true; nothing resets it to false. It chooses
        /// between the two fixed titles returned by get_Desc, get_Name and get_SmartTagCaption.
        /// </summary>
        public static bool Is_Location_Japan = false;
        /// <summary>
        /// Null until SmartTagInitialize runs.
        /// </summary>
        private SmartTagCalledParty calledParty;

        #endregion

        #region Constructor/Destructor

        public SmartTagAction()
        {
            LogToFile("SmartTagAction-Ctor-Start");

            ServiceUri = new Uri("net.pipe://localhost/Pipe");
            PipeName = "Command";
            // InvariantCulture keeps the "{0}/{1}" join free of any dependence on the user's
            // culture.
            ServiceAddress =
                new System.ServiceModel.EndpointAddress(string.Format(CultureInfo.InvariantCulture,
                    "{0}/{1}", ServiceUri.OriginalString, PipeName));
            try
            {
                ServiceProxy = System.ServiceModel.ChannelFactory<IOutProcCommandService>
                    .CreateChannel(new System.ServiceModel.NetNamedPipeBinding(), ServiceAddress);
            }
            catch (Exception exception)
            {
                // Mono's named-pipe client has no duplex session channel; the action still loads,
                // and a call then fails and is logged like any other send error.
                LogToFile("SmartTagAction-Ctor-Error " + exception.ToString());
            }

            // The registry is read on every construction. A later instance can only set the static
            // flag, never clear it.
            this.iMInJapan();
            LogToFile("SmartTagAction-Ctor-End");
        }

        #endregion

        /// <summary>
        /// Each call appends three lines to log.txt in the current working directory: the time, the
        /// data and a separator. An I/O failure is written to the console instead of being thrown
        /// to the caller.
        /// </summary>
        public static void LogToFile(string data)
        {
            try
            {
                using (var sw = File.AppendText("log.txt"))
                {
                    sw.WriteLine(DateTime.Now.ToLongTimeString());
                    sw.WriteLine("{0}", data);
                    sw.WriteLine("------------------------------");
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.ToString());
            }
        }

        /// <summary>
        /// HasContacts returns true, so this gives the localised caption, or "Call" when none is
        /// set. For example, under en-GB SmartTagInitialize assigns nothing, so the fallback "Call"
        /// is used. verbID does not affect the result.
        /// </summary>
        private string GetMenuItemName(int verbID)
        {
            try
            {
                if (this.calledParty.HasContacts)
                {
                    if (!string.IsNullOrEmpty(localisedCallString))
                        return localisedCallString;

                    return "Call";
                }

                // Reached only if HasContacts returns false; an empty caption hides the verb.
                return string.Empty;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return "Call";
            }
        }

        /// <summary>
        /// Prepares the proxy and then sends on a separate thread, so Office's calling thread does
        /// not wait on the pipe. The method returns before the send completes or fails.
        /// </summary>
        private void MenuItemHandler(int verbID, object target)
        {
            try
            {
                LogToFile("MenuItemHandler-Enter");

                //Set the new time-out to avoid system freezing- While percieved as sluggImperien Range when sending
                ((System.ServiceModel.IClientChannel)ServiceProxy).OperationTimeout = new TimeSpan(0, 0, 20);


                // A faulted WCF channel cannot be reused, so a fresh one is made for the same
                // address. The new channel needs the 20-second timeout set again.
                if (((System.ServiceModel.IClientChannel)ServiceProxy).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    LogToFile("MenuItemHandler-Faulted");
                    ServiceProxy = System.ServiceModel.ChannelFactory<IOutProcCommandService>
                        .CreateChannel(new System.ServiceModel.NetNamedPipeBinding(), ServiceAddress);
                    ((System.ServiceModel.IClientChannel)ServiceProxy).OperationTimeout = new TimeSpan(0, 0, 20);

                    LogToFile("MenuItemHandler-Faulted-ok");
                }

                // The lambda reads calledParty.Name when the thread runs, not when it is started.
                // A caption request that changes the party in between therefore changes what is
                // sent.
                var thread = new Thread(() =>
                {
                    try
                    {
                        LogToFile("MenuItemHandler-SendCommand-S");

                        // Name returns the number when one is set, otherwise the person's name. A
                        // recognised "555 0100" is sent as is; a persona verb for "Ann" sends
                        // "Ann".
                        ServiceProxy.SendCommand("Call", this.calledParty.Name);

                        LogToFile("MenuItemHandler-SendCommand-E");
                    }
                    catch (Exception exc)
                    {
                        LogToFile("MenuItemHandler-SendCommand-Error " + exc.ToString());
                        Console.WriteLine(exc.ToString());
                    }
                });

                // The apartment state can only be set before Start.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                LogToFile("MenuItemHandler-End");
            }
            catch (Exception exception)
            {
                LogToFile("MenuItemHandler-Error " + exception.ToString());
                Console.WriteLine(exception.ToString());
            }
        }

        #region ISmartTagAction Members

        /// <summary>
        /// Only logs. Invoking a verb, updating the party and sending the command are all done in
        /// InvokeVerb2.
        /// </summary>
        public void InvokeVerb(int verbID, string applicationName, object target, ISmartTagProperties properties, string text, string xml)
        {
            try
            {
                LogToFile("InvokeVerb: verbID='" + verbID.ToString() + "' app='" + applicationName + "' text='" + text + "' XML='" + xml + "'");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The smart tag actions dll doesn't get loaded for Outlook edit mails
        /// Used for Modeless Smarttag Action
        /// </summary>
        public string ProgId
        {
            // GenerateProgIdForType returns the ProgId attribute value,
            // "CalriRo.OfficeSmartTagAction".
            get { return System.Runtime.InteropServices.Marshal.GenerateProgIdForType(this.GetType()); }
        }

        #endregion

        /// <summary>
        /// With a count of 1, Office asks about smart tag ID 1 only, which get_SmartTagName maps to
        /// the collaboration tag.
        /// </summary>
        public int SmartTagCount
        {
            get { return 1; }
        }

        /// <summary>
        /// localeID is ignored; only Is_Location_Japan decides the text. The same holds for
        /// get_Name and get_SmartTagCaption.
        /// </summary>
        public string get_Desc(int localeID)
        {
            if (Is_Location_Japan == true)
                return "Galdevia Office";
            else
                return "Galdevia IP Office";
        }

        public string get_Name(int localeID)
        {
            if (Is_Location_Japan == true)
                return "Galdevia Office";
            else
                return "Galdevia IP Office";
        }

        public string get_SmartTagCaption(int smartTagID, int localeID)
        {
            if (Is_Location_Japan == true)
                return "Galdevia Office";
            else
                return "Galdevia IP Office";
        }

        /// <summary>
        /// ID 1 gives the collaboration tag name; every other ID gives the persona tag name.
        /// </summary>
        public string get_SmartTagName(int smartTagID)
        {
            switch (smartTagID)
            {
                case Constants.VerbId:
                    return Constants.CollaborationSmartTagName;
                default:
                    return Constants.PersonaSmartTagName;
            }
        }

        /// <summary>
        /// Captions come from get_VerbCaptionFromID2, because get_IsCaptionDynamic returns true.
        /// </summary>
        public string get_VerbCaptionFromID(int verbID, string applicationName, int localeID)
        {
            return null;
        }

        /// <summary>
        /// The collaboration tag has 1 verb and the persona tag has 13. Any other name yields 0
        /// verbs.
        /// </summary>
        public int get_VerbCount(string smartTagName)
        {
            var verbCount = 0;
            if (smartTagName == Constants.CollaborationSmartTagName)
                verbCount = Constants.VerbCount;
            else if (smartTagName == Constants.PersonaSmartTagName)
                verbCount = Constants.PersonaVerbCount;

            return verbCount;
        }

        /// <summary>
        /// Verb indexes start at 1. Persona index 1 maps to 11 and index 13 to 23, which are the
        /// Minimum and Maximum persona IDs. Collaboration index 1 maps to 1, which is VerbId.
        /// </summary>
        public int get_VerbID(string smartTagName, int verbIndex)
        {
            // Invoked during initialisation, so must be consistent.
            if (smartTagName == Constants.PersonaSmartTagName)
                return Constants.PersonaVerbIdBase + verbIndex;
            return verbIndex;
        }

        /// <summary>
        /// All 13 persona verbs share the single name "personaCall".
        /// </summary>
        public string get_VerbNameFromID(int verbID)
        {
            switch (verbID)
            {
                case Constants.VerbId:
                    return "dceCall";
                default:
                    return "personaCall";
            }
        }

        //Function to detect Japan using the registry
        private void iMInJapan()
        {
            // Sets the flag when the current user's Geo "Nation" value reads "122". A missing key
            // or value, or any registry error, leaves the flag as it was.
            try
            {
                var regKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International\Geo");

                if (regKey != null)
                {
                    var nation = regKey.GetValue("Nation");
                    if (nation != null && nation.ToString() == "122")
                        Is_Location_Japan = true;
                }
            }
            catch
            {
            }
        }

        #region ISmartTagAction2 Members

        public void InvokeVerb2(int verbID, string applicationName, object target, ISmartTagProperties properties, string text, string xml, int localeID)
        {
            try
            {
                LogToFile("InvokeVerb2-Start");

                try
                {
                    LogToFile("InvokeVerb2: verbID='" + verbID.ToString() + "' app='" + applicationName + "' text='" + text + "' XML='" + xml + "'");
                }
                catch
                {
                } //This seems harmless for Outlook 2003, and fits the MS documetation for InvokeVerb2


                // Covers IDs 11 to 23, the persona verbs produced by get_VerbID.
                if (verbID >= Constants.MinimumPersonaVerbId && verbID <= Constants.MaximumPersonaVerbId)
                {
                    LogToFile("InvokeVerb2-Start-1");
                    // Assigning Name clears Number, so the later send uses the person's name.
                    if (this.calledParty.Name != text)
                    {
                        LogToFile("InvokeVerb2-Start-2");
                        this.calledParty.Name = text;
                    }
                }
                else if (verbID == Constants.VerbId)
                //Invoked when a call is made via a Smart Tag action on the same PC as the plugin
                {
                    LogToFile("InvokeVerb2-Start-3");
                    var elementFound = string.Empty;

                    if (properties != null)
                    {
                        // Recognize2 stores the trimmed number under CallElement. That stored
                        // value is preferred over the raw tagged text.
                        elementFound = properties[Constants.CallElement];
                    }
                    LogToFile("InvokeVerb2-Start-4");
                    // If the property bag is absent or the value empty, the tagged text itself
                    // becomes the number.
                    if (string.IsNullOrEmpty(elementFound))
                        this.calledParty.Number = text;
                    else
                        this.calledParty.Number = elementFound;
                }
                LogToFile("InvokeVerb2-End");
                // Runs for every verb ID, including persona verbs, and then sends the number, or
                // the person's name when no number is set.
                this.MenuItemHandler(verbID, target);
            }
            catch (Exception exception)
            {
                LogToFile("InvokeVerb2-Error " + exception.ToString());
            }
        }

        /// <summary>
        /// Picks the caption word from the thread's current culture, then creates the called party.
        /// fr-FR gives "Appeler", and ja-JP falls to the default "Call". English cultures other
        /// than en-US and en-CA leave the static string unchanged, so GetMenuItemName supplies
        /// "Call".
        /// </summary>
        public void SmartTagInitialize(string applicationName)
        {
            try
            {
                LogToFile("SmartTagInitialize-Start");
                var culture = CultureInfo.GetCultureInfo("en-US");

                switch (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "en":
                        if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "en-CA" || System.Threading.Thread.CurrentThread.CurrentCulture.Name == "en-US")
                            localisedCallString = "Call";
                        break;
                    case "de":
                        localisedCallString = "Anrufen";
                        break;
                    case "es":
                        localisedCallString = "Llamar";
                        break;
                    case "fr":
                        localisedCallString = "Appeler";
                        break;
                    case "it":
                        localisedCallString = "Chiama";
                        break;
                    case "nl":
                        localisedCallString = "Bellen";
                        break;
                    case "pl":
                        localisedCallString = "Połącz";
                        break;
                    case "pt":
                        localisedCallString = "Chamada";
                        break;
                    case "ru":
                        localisedCallString = "Вызов";
                        break;
                    case "sv":
                        localisedCallString = "Samtal";
                        break;
                    case "tr":
                        localisedCallString = "Ara";
                        break;
                    case "zh":
                        localisedCallString = "呼叫";
			            break;                   
                    default:
                        localisedCallString = "Call"; //Set English default
                        break;
                }

                LogToFile("SmartTagInitialize-End");
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.ToString());
            }

            // Placed outside the try, so the party is created even if the culture lookup throws. A
            // repeat call replaces the party and drops its stored name or number.
            this.calledParty = new SmartTagCalledParty(applicationName);
        }

        /// <summary>
        /// True makes Office request each caption through get_VerbCaptionFromID2 rather than
        /// caching one.
        /// </summary>
        public bool get_IsCaptionDynamic(int verbID, string applicationName, int localeID)
        {
            return true;
        }
	   
        public bool get_ShowSmartTagIndicator(int verbID, string applicationName, int localeID)
        {
            return true;
        }

        /// <summary>
        /// Besides returning the caption, this updates calledParty from the tag just as InvokeVerb2
        /// does. The party therefore reflects the last tag whose caption was requested. The result
        /// is empty when Active is false, when the verb ID is in neither range, or when an
        /// exception is caught.
        /// </summary>
        public string get_VerbCaptionFromID2(int verbID, string applicationName, int localeID, ISmartTagProperties properties, string text, string xml, object target)
        {
            var captionText = string.Empty;

            try
            {
                LogToFile("get_VerbCaptionFromID2-Start");

                // Active is set to true in the SmartTagActivation constructor.
                if (Active == true)
                {
                    if (verbID >= Constants.MinimumPersonaVerbId && verbID <= Constants.MaximumPersonaVerbId)
                    {
                        if (this.calledParty.Name != text)
                        {
                            this.calledParty.Name = text;
                        }

                        captionText = this.GetMenuItemName(verbID);
                    }
                    else if (verbID == Constants.VerbId)
                    // Invoked when the window gets focus
                    {
                        var elementFound = string.Empty;

                        if (properties != null)
                        {
                            elementFound = properties[Constants.CallElement];
                        }

                        if (string.IsNullOrEmpty(elementFound))
                            this.calledParty.Number = text;
                        else
                            this.calledParty.Number = elementFound;

                        captionText = this.GetMenuItemName(verbID);
                    }
                }
                LogToFile("get_VerbCaptionFromID2-End");
            }
            catch (Exception)
            {
                //ignore, because if we don't pick this up then the verb won't be available as long as the window has focus
            }


            return captionText;
        }


        #endregion
    }
}
