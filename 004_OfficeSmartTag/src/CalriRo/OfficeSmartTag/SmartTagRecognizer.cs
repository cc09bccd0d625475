using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Win32;

namespace CalriRo.OfficeSmartTag
{
    // replace hossle associated with Smart Tag XML Loader with a new Smart Tag processor using C#
    [ProgId("CalriRo.OfficeSmartTagRecogniser"), Guid("CB056F63-64C9-4A3B-8F2C-DC9747555289"), ComVisible(true)]
    public class SmartTagRecognizer : SmartTagActivation, ISmartTagRecognizer, ISmartTagRecognizer2
    {
        #region Fields

        /// <summary>
        /// Separate from SmartTagAction.Is_Location_Japan; each class sets its own flag from the
        /// registry.
        /// </summary>
        public static bool Is_Location_Japan;

        #endregion

        #region Constructor/Destructor

        public SmartTagRecognizer()
        {
            this.iMInJapan();
        }

        #endregion

        #region ISmartTagRecogniser Members

        /// <summary>
        /// The smart tag recognition dll doesn't get loaded for Outlook edit mails
        /// Used for Modeless Smarttag Recognition
        /// </summary>
        public string ProgId
        {
            get { return Marshal.GenerateProgIdForType(this.GetType()); }
        }

        public int SmartTagCount
        {
            get { return 1; }
        }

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

        public string get_SmartTagDownloadURL(int smartTagID)
        {
            return null;
        }

        /// <summary>
        /// Only verb 1 has a type here; returning null for anything else keeps the recognizer to
        /// one tag type.
        /// </summary>
        public string get_SmartTagName(int smartTagID)
        {
            switch (smartTagID)
            {
                case Constants.VerbId:
                    return Constants.CollaborationSmartTagName;
                default:
                    return null;
            }
        }

        public void SmartTagInitialize(string applicationName)
        {
        }

        /// <summary>
        /// Left empty; recognition happens only in Recognize2.
        /// </summary>
        public void Recognize(string text, IF_TYPE dataType, int localeID, ISmartTagRecognizerSite recognizerSite)
        {
        }
        #endregion

        public void Recognize2(string text, IF_TYPE dataType, int localeID, ISmartTagRecognizerSite2 site, string applicationName, ISmartTagTokenList tokenList)
        {
            try
            {
                SmartTagAction.LogToFile("Recognize2-Start");

                if (Active)
                {
                    // call our extract numbers function
                    var matches = this.ExtractNumbers(text);

                    //ACE sends all phone numbers in hyperllink, copy-paster or indicator(without clicking on it) forms
                    string match, removeHead, removeTail;

                    foreach (Match m in matches)
                    {
                        match = "";
                        if (m.Value.Length >= 3)
                        {
                            // Strips trailing letters and punctuation, though ")" is kept at the
                            // head so "(555) 123" keeps its area code parenthesis.
                            removeTail =
                               @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$%^&*(){}[]',<.>_-/|?=+`~:" + " \t\r\n\v;\"";
                            match = m.Value.TrimEnd(removeTail.ToCharArray());
                            var oldLength = match.Length;
                            removeHead =
                               @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$%^&*){}[]',<.>_-/|?=`~:" + " \t\r\n\v;\"";
                            match = match.TrimStart(removeHead.ToCharArray());
                            // Counts characters removed from the front so the committed start
                            // offset still points at the first kept character.
                            var difference = oldLength - match.Length;

                            // Matches shorter than three characters are not tagged.
                            if (match.Length < 3)
                                continue;

                            // create our bag and tag it
                            var bag = site.GetNewPropertyBag();

                            bag.Write(Constants.CallElement, match);
                            // The site expects 1-based positions, hence the +1; e.g. a match at
                            // index 4 with 1 leading char removed commits at 6.
                            site.CommitSmartTag2(Constants.CollaborationSmartTagName, m.Index + difference + 1, match.Length, bag);
                        }
                    }
                }
                SmartTagAction.LogToFile("Recognize2-End");
            }
            catch (Exception ex)
            {
                SmartTagAction.LogToFile("Recognize2-Error " + ex.ToString());
            }
        }

        #region ISmartTagRecogniser2 Members
        private ArrayList ExtractNumbers(string text)
        {
            /* 
             * The regex used to identify possible 
             * phone numbers was obtained from a blog 
             * on the same topic. 
             * Additional requirements have been added to the expression so as to meet QA requests - 
             * no raised alarms for 9 digits, no possible detection for IP address formats, including 
             * demands for seven separators, three separators not in direct succession, and logic 
             * controls for whether the number is preceded or followed by trailing characters and numerals.
             */

            var strHead = @"((?<head>^|[^\$\£\w])";
            // The head and tail groups consume one surrounding character, which the trims above
            // remove again before committing.
            var strData = @"((?<country>\({0,1}\+[0-9]{1,3}\){0,1}){0,1}(?<seperator>\s{0,1}[\.\-]{0,1}\s{0,1})(?<code>\([0-9]{0,6}\)){0,1}(?<body>\s{0,1}[\.\-0-9\s\(\)]*[0-9]{1,15}))";
            var strTail = @"(?<tail>[^@\$\£\w]|$))";
            var matchExpr = strHead + strData + strTail;
            var matchList = new ArrayList();

            // create a regexp using our matchExpr
            // use case insensitive
            var match_iterator = Regex.Matches(text, matchExpr, RegexOptions.IgnoreCase);

            // go through our matches, check if we've got it before
            // if we don't, add it to the array
            for (var index = 0; index < match_iterator.Count; ++index)
            {
                // Match objects compare by reference, so this check drops nothing in practice.
                if (!matchList.Contains(match_iterator[index]))
                {
                    matchList.Add(match_iterator[index]);
                }
            }
            return matchList;
        }

        public void DisplayPropertyPage(int smartTagID, int localeID)
        {
        }

        public bool get_PropertyPage(int smartTagID, int localeID)
        {
            return false;
        }

        //Function to detect Japan using the registry
        private void iMInJapan()
        {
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
        #endregion
    }
}
