namespace CalriRo.OfficeSmartTag.Example
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using Microsoft.Office.Interop.SmartTag;

    /// <summary>
    /// Does what Office does with the smart tag: creates the recognizer and the action, initialises them, hands a
    /// text to Recognize2, asks for the caption of each tag's verb and invokes the verb of the first tag, which
    /// sends "Call" with its number over the pipe to 003's command service (or, when that is not running, to a
    /// listener of its own).
    /// </summary>
    public static class Program
    {
        private const string Application = "Word.Application";
        private const int LocaleId = 1033;

        public static void Main(string[] args)
        {
            var text = args.Length > 0 ? string.Join(" ", args)
                : "Ring Anna on 555-1234 today, or the front desk at +44 (20) 7946 0958 (room 12).";

            ISmartTagRecognizer recognizer = new SmartTagRecognizer();
            ISmartTagAction action = new SmartTagAction();
            ((ISmartTagRecognizer2)recognizer).SmartTagInitialize(Application);
            ((ISmartTagAction2)action).SmartTagInitialize(Application);
            Console.WriteLine("Recognizer: " + recognizer.get_Name(LocaleId) + ", tag " + recognizer.get_SmartTagName(1));
            var tagName = action.get_SmartTagName(1);
            var verbId = action.get_VerbID(tagName, 1);
            Console.WriteLine("Action: " + action.get_SmartTagCaption(1, LocaleId) + ", " + action.get_VerbCount(tagName)
                + " verb: " + verbId + " " + action.get_VerbNameFromID(verbId));

            CommandListener listener = null;
            try
            {
                listener = CommandListener.Start();
            }
            catch (AddressAlreadyInUseException)
            {
                Console.WriteLine("003's command service is listening: the calls go to the Outlook add-in.");
            }

            var site = new SmartTagRecognizerSite();
            ((ISmartTagRecognizer2)recognizer).Recognize2(text, default(IF_TYPE), LocaleId, site, Application, null);
            Console.WriteLine("Text: " + text);
            foreach (var tag in site.Committed)
            {
                var tagged = text.Substring(tag.Start - 1, tag.Length);
                var caption = ((ISmartTagAction2)action).get_VerbCaptionFromID2(verbId, Application, LocaleId, tag.Properties, tagged, null, null);
                Console.WriteLine("Tag at " + tag.Start + ", length " + tag.Length + ": [" + tagged + "], menu: " + caption);
            }

            // The user picks the verb on the first tag.
            var first = site.Committed.FirstOrDefault();
            if (first != null)
                ((ISmartTagAction2)action).InvokeVerb2(verbId, Application, null, first.Properties, text.Substring(first.Start - 1, first.Length), null, LocaleId);

            if (listener != null)
            {
                string received;
                if (first != null)
                    Console.WriteLine(listener.Received.TryTake(out received, 30000) ? "Sent over the pipe: " + received : "Nothing arrived");
                listener.Dispose();
            }
        }
    }
}
