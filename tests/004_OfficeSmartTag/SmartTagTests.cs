/*
 * Tests call the smart-tag recognizer and action through the COM interfaces Office uses. Recognize
 * runs the recognizer over a text with a recording site and returns the tags it committed. The
 * action tests reuse a committed tag's property bag, so they also depend on the recognizer storing
 * the number under CallElement. The pipe test starts a listener before invoking the verb and then
 * waits for the message. The registration test runs the register functions, checks the registry
 * keys and values, then runs the unregister functions and checks that the keys are gone, so it
 * needs write access to the machine-wide registry hive.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using CalriRo.OfficeSmartTag;
using CalriRo.OfficeSmartTag.Example;
using Microsoft.Office.Interop.SmartTag;
using Microsoft.Win32;
using Xunit;

namespace Clients.Tests.OfficeSmartTag
{
    /// <summary>
    /// The recognizer and the action as Office calls them: numbers committed in a text, the verb's caption, the
    /// number the verb sends over the pipe to 003's command service (a listener on the same pipe and contract),
    /// and the keys COM registration writes for Office and removes again.
    /// </summary>
    public class SmartTagTests
    {
        /// <summary>
        /// The application name passed as the host to every initialize, recognize and verb call.
        /// </summary>
        private const string App = "Word.Application";
        /// <summary>
        /// The smart-tag type name that every committed tag must carry.
        /// </summary>
        private const string TagName = "urn:schemas-galdevia-com:ace:dce#smarttag";
        /// <summary>
        /// The property key under which the recognizer stores the recognized number and from which
        /// the action reads it.
        /// </summary>
        private const string CallElement = "CalriRo.OfficeSmartTag.CallElement";

        [Fact]
        public void CommitsEachNumberAtItsPositionWithoutSurroundingCharacters()
        {
            var text = "Ring 555-1234 now, or +44 (20) 7946 0958; room 12; \"555-9876\".";
            var site = Recognize(text);

            // Tag Start is 1-based, so Substring needs Start - 1. "Ring " is five characters long,
            // so 555-1234 starts at position 6. The quotes, the trailing semicolon and the short
            // "12" are left out.
            Assert.Equal(new[] { "6:555-1234", "23:+44 (20) 7946 0958", "53:555-9876" }, site.Committed.Select(t => t.Start + ":" + text.Substring(t.Start - 1, t.Length)));
            Assert.Equal(new[] { "555-1234", "+44 (20) 7946 0958", "555-9876" }, site.Committed.Select(t => t.Properties[CallElement]));
            Assert.All(site.Committed, t => Assert.Equal(TagName, t.Name));
        }

        [Fact]
        public void CaptionsTheVerbCall()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The caption assertion expects English text, so the thread culture is pinned to en-US
            // and restored in finally, which keeps later tests on this thread on their own
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                ISmartTagAction2 action = new SmartTagAction();
                action.SmartTagInitialize(App);
                var tag = Recognize("Ring 555-1234 now").Committed.Single();

                // The arguments are verb ID 1 and LCID 1033 (en-US), with the property bag of the
                // committed tag.
                Assert.Equal("Call", action.get_VerbCaptionFromID2(1, App, 1033, tag.Properties, "555-1234", null, null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void InvokingTheVerbSendsTheTaggedNumberOverThePipe()
        {
            var text = "Ring Anna on 555-1234 today";
            ISmartTagAction2 action = new SmartTagAction();
            action.SmartTagInitialize(App);
            var tag = Recognize(text).Committed.Single();

            // The listener is started before the verb is invoked so that the pipe has a server
            // when the action connects; disposing the listener stops it.
            using (var listener = CommandListener.Start())
            {
                action.InvokeVerb2(1, App, null, tag.Properties, text.Substring(tag.Start - 1, tag.Length), null, 1033);

                string received;
                // The wait is bounded at 30000 ms, so a message that never arrives fails the test
                // instead of hanging it. The expected message is the verb's caption, a space and
                // the number.
                Assert.True(listener.Received.TryTake(out received, 30000));
                Assert.Equal("Call 555-1234", received);
            }
        }

        [Fact]
        public void ComRegistrationWritesTheKeysOfficeReadsAndUnregistrationRemovesThem()
        {
            // Format "B" gives the GUID in braces, the form used in the registry key names below.
            var action = typeof(SmartTagAction).GUID.ToString("B");
            var recognizer = typeof(SmartTagRecognizer).GUID.ToString("B");
            var keys = new[]
            {
                @"SOFTWARE\Microsoft\Office\Common\Smart Tag\Actions\" + action,
                @"SOFTWARE\Microsoft\Office\Common\Smart Tag\Recognizers\" + recognizer,
                @"Software\Classes\CLSID\" + action + @"\InprocServer32",
            };

            RunComFunction(typeof(SmartTagAction), typeof(ComRegisterFunctionAttribute));
            RunComFunction(typeof(SmartTagRecognizer), typeof(ComRegisterFunctionAttribute));
            // The action's InprocServer32 key is checked under the local machine's
            // Software\Classes, while the recognizer's key is read through ClassesRoot.
            Assert.All(keys, k => Assert.NotNull(Registry.LocalMachine.OpenSubKey(k)));
            using (var server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + recognizer + @"\InprocServer32"))
            {
                // The default value names the CLR loader, and Class and CodeBase tell it which
                // type and assembly to load.
                Assert.Equal("mscoree.dll", server.GetValue(null));
                Assert.Equal(typeof(SmartTagRecognizer).FullName, server.GetValue("Class"));
                Assert.Equal(typeof(SmartTagRecognizer).Assembly.CodeBase, server.GetValue("CodeBase"));
            }

            // The ProgID key has to map back to the action's CLSID.
            using (var progId = Registry.ClassesRoot.OpenSubKey(@"CalriRo.OfficeSmartTagAction\CLSID"))
                Assert.Equal(action, progId.GetValue(null));

            RunComFunction(typeof(SmartTagAction), typeof(ComUnregisterFunctionAttribute));
            RunComFunction(typeof(SmartTagRecognizer), typeof(ComUnregisterFunctionAttribute));
            Assert.All(keys, k => Assert.Null(Registry.LocalMachine.OpenSubKey(k)));
            // After unregistering, the recognizer's whole CLSID key and the ProgID key are
            // expected to be gone, not only their values.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + recognizer));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("CalriRo.OfficeSmartTagAction"));
        }

        private static SmartTagRecognizerSite Recognize(string text)
        {
            ISmartTagRecognizer2 recognizer = new SmartTagRecognizer();
            recognizer.SmartTagInitialize(App);
            var site = new SmartTagRecognizerSite();
            // The token list and the final argument are null, and the input type is left at its
            // default value.
            recognizer.Recognize2(text, default(IF_TYPE), 1033, site, App, null);
            return site;
        }

        /// <summary>
        /// Runs the COM (un)registration function of a class as regasm does: the first one found on the class or
        /// its bases, given the class. Mono has no RegistrationServices.
        /// </summary>
        private static void RunComFunction(Type type, Type attribute)
        {
            var owner = type;
            // IsDefined is called with inherit false, so each class is searched on its own while
            // the loop climbs BaseType. If no class in the chain has the function, owner becomes
            // null and GetMethods throws.
            while (!owner.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Any(m => m.IsDefined(attribute, false)))
                owner = owner.BaseType;
            var method = owner.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).First(m => m.IsDefined(attribute, false));
            // The function receives the original type, not the class that declares it, so a
            // function on a base class registers the derived class.
            method.Invoke(null, new object[] { type });
        }
    }
}
