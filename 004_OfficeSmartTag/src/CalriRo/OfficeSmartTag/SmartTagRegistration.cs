using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CalriRo.OfficeSmartTag
{
    /// <summary>
    /// Class responsable for the register and unregister the smart tag.
    /// </summary>
    public class SmartTagRegistration
    {
        /// <summary>
        /// Type of the smart tag.
        /// </summary>
        public enum SmartTagType
        {
            /// <summary>
            /// Action smart tag type.
            /// </summary>
            Action = 0,

            /// <summary>
            /// Recognizer smart tag type.
            /// </summary>
            Recognizer = 1,
        }

        /// <summary>
        /// Office looks under Actions\{guid} and Recognizers\{guid} here to find installed smart
        /// tags.
        /// </summary>
        private const string SmartTagRoot = @"SOFTWARE\Microsoft\Office\Common\Smart Tag\";
        private static readonly string SmartTagActionKey = @"SOFTWARE\Microsoft\Office\Common\Smart Tag\Actions\{0}";
        private static readonly string SmartTagRecognizerKey = @"SOFTWARE\Microsoft\Office\Common\Smart Tag\Recognizers\{0}";

        private static readonly string RootCLSIdKey = @"CLSID";
        private static readonly string RootCLSIdBackSlashKey = @"CLSID\"; 
        private static readonly string SoftwareCLSIdKey = @"Software\Classes\CLSID";
        private static readonly string SoftwareCLSIdBackSlashKey = @"Software\Classes\CLSID\";

        private static readonly string ImplementedCategoriesKey = "\\Implemented Categories";
        private static readonly string InprocServerKey = "\\InprocServer32";
        private static readonly string ProgIdKey = "ProgId";
        /// <summary>
        /// Marks the class as a .NET component category, as regasm does.
        /// </summary>
        private static readonly string DotNetImplementedCategoryGuid = @"\{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";
        private static readonly string BackSlash = "\\";

        /// <summary>
        /// Register all smart tag registration keys.
        /// </summary>

        public int Register()
        {
            try
            {
                SmartTagAction.LogToFile("Register-Start");
                Register(SmartTagType.Action, typeof(SmartTagAction));
                Register(SmartTagType.Recognizer, typeof(SmartTagRecognizer));
                SmartTagAction.LogToFile("Register-End");
                return 0;
            }
            catch
            {
                SmartTagAction.LogToFile("Register-Catch" );
                return -1;
            }
        }

        /// <summary>
        /// Unregister all smart tag registration keys.
        /// </summary>
        public int UnRegister()
        {
            try
            {
                SmartTagAction.LogToFile("UnRegister-Start" );
                Unregister(SmartTagType.Action, typeof(SmartTagAction));
                Unregister(SmartTagType.Recognizer, typeof(SmartTagRecognizer));
                SmartTagAction.LogToFile("UnRegister-End" );
                return 0;
            }
            catch
            {
                SmartTagAction.LogToFile("UnRegister-Catch");
                return -1;
            }
        }

        /// <summary>
        /// Register all smart tag types (action or recognizer).
        /// </summary>
        /// <param name="smartTagType"></param>
        /// <param name="objectType"></param>
        private static void Register(SmartTagType smartTagType, Type objectType)
        {
            // Get smart tags guid
            var guid = objectType.GUID.ToString("B");
            // The ProgId comes from the ProgId attribute, e.g. "CalriRo.OfficeSmartTagAction".
            var progId = smartTagType == SmartTagType.Action ? Marshal.GenerateProgIdForType(typeof(SmartTagAction)) : Marshal.GenerateProgIdForType(typeof(SmartTagRecognizer));
            var subKeyFormat = (smartTagType == SmartTagType.Action) ? SmartTagActionKey : SmartTagRecognizerKey;

            // Create registration key for smart tag in HKLM
            var keySmartTag = string.Format(subKeyFormat, guid);

            // An empty key is enough; its presence alone registers the tag with Office.
            using (Registry.LocalMachine.CreateSubKey(keySmartTag, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
            }

            // Create COM information into HKCR in registry
            RegisterHKCR(guid, progId, objectType);

            // Create COM information into HKLM
            RegisterHKLM(guid, progId, objectType);
        }

        /// <summary>
        /// Register all smart tag types (action or recognizer) in registry HKCR (ClassesRoot). 
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="progId"></param>
        /// <param name="objectType"></param>
        private static void RegisterHKCR(string guid, string progId, Type objectType)
        {
            var assembly = Assembly.GetExecutingAssembly();

            //Create ProgID key
            using (var key = Registry.ClassesRoot.CreateSubKey(progId))
            {
                key.SetValue(null, progId);
            }

            //Create ProgID/CLSID key
            using (var key = Registry.ClassesRoot.CreateSubKey(progId + BackSlash + RootCLSIdKey))
            {
                key.SetValue(null, guid);
            }

            //Create CLSID key
            using (var key = Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid))
            {
                key.SetValue(null, objectType.FullName);
            }

            // Create category key
            using (Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid + ImplementedCategoriesKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
            }

            // Create category key
            using (Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid + ImplementedCategoriesKey + DotNetImplementedCategoryGuid, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
            }

            // Create InprocServer32 key
            using (var key = Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid + InprocServerKey))
            {
                // mscoree.dll is the in-process server, so COM loads the CLR, which then finds the
                // type by Class, Assembly and CodeBase.
                key.SetValue(null, "mscoree.dll");
                key.SetValue("ThreadingModel", "Both");
                key.SetValue("Class", objectType.FullName);
                key.SetValue("Assembly", assembly.FullName);
                key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                key.SetValue("CodeBase", assembly.CodeBase);
            }

            // A per-version copy of the same values lets the runtime resolve this assembly version
            // specifically.
            using (var key = Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid + InprocServerKey + BackSlash + assembly.GetName().Version.ToString()))
            {
                key.SetValue("Class", objectType.FullName);
                key.SetValue("Assembly", assembly.FullName);
                key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                key.SetValue("CodeBase", assembly.CodeBase);
            }

            // Create ProgID key
            using (var key = Registry.ClassesRoot.CreateSubKey(RootCLSIdBackSlashKey + guid + BackSlash + ProgIdKey))
            {
                key.SetValue(null, Marshal.GenerateProgIdForType(objectType));
            }
        }

        /// <summary>
        /// Register all smart tag types (action or recognizer) HKLM (LocalMachine)
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="progId"></param>
        private static void RegisterHKLM(string guid, string progId, Type objectType)
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Create CLSID key
            using (var key = Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid))
            {
                key.SetValue(null, objectType.FullName);
            }

            // Create category key
            using (Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid + ImplementedCategoriesKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {

            }

            // Create category key
            using (Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid + ImplementedCategoriesKey + DotNetImplementedCategoryGuid))
            {

            }

            // Create InprocServer32 key
            using (var key = Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid + InprocServerKey))
            {
                key.SetValue(null, "mscoree.dll");
                key.SetValue("ThreadingModel", "Both");
                key.SetValue("Class", objectType.FullName);
                key.SetValue("Assembly", assembly.FullName);
                key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                key.SetValue("CodeBase", assembly.CodeBase);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid + InprocServerKey + BackSlash + assembly.GetName().Version.ToString()))
            {
                key.SetValue("Class", objectType.FullName);
                key.SetValue("Assembly", assembly.FullName);
                key.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
                key.SetValue("CodeBase", assembly.CodeBase);
            }

            // Create ProgID key
            using (var key = Registry.LocalMachine.CreateSubKey(SoftwareCLSIdBackSlashKey + guid + BackSlash + ProgIdKey))
            {
                key.SetValue(null, Marshal.GenerateProgIdForType(objectType));
            }
        }

        /// <summary>
        /// Unregister all smart tag types (action or recognizer).
        /// </summary>
        /// <param name="smartTagType"></param>
        /// <param name="objectType"></param>
        private static void Unregister(SmartTagType smartTagType, Type objectType)
        {
            // Get smart tags guid
            var guid = objectType.GUID.ToString("B");
            var progId = smartTagType == SmartTagType.Action ? Marshal.GenerateProgIdForType(typeof(SmartTagAction)) : Marshal.GenerateProgIdForType(typeof(SmartTagRecognizer));
            
            var subKeyFormat = (smartTagType == SmartTagType.Action) ? SmartTagActionKey : SmartTagRecognizerKey;

            // Delete key from HKLM
            var keySmartTag = string.Format(subKeyFormat, guid);
            // false means a missing key is not an error, so unregistering twice is allowed.
            Registry.LocalMachine.DeleteSubKey(keySmartTag, false);

            // Delete ProgID from HKCR
            using (var key = Registry.ClassesRoot)
            {
                if (key != null)
                {
                    // Delete ProgID key
                    if (key.OpenSubKey(progId, true) != null)
                        key.DeleteSubKeyTree(progId);
                }
            }

            // Delete CLSDID from HKCR
            using (var key = Registry.ClassesRoot.OpenSubKey(RootCLSIdKey, true))
            {
                if (key != null)
                    if (key.OpenSubKey(guid, true) != null)
                        key.DeleteSubKeyTree(guid);
            }

            // Delete CLSDID from HKLM
            using (var key = Registry.LocalMachine.OpenSubKey(SoftwareCLSIdKey, true))
            {
                if (key != null)
                    if (key.OpenSubKey(guid, true) != null)
                        key.DeleteSubKeyTree(guid);
            }

            // Delete all subkeys from HKUSERS
            var subKeyNames = Registry.Users.GetSubKeyNames();

            // Removes a {guid} key directly under each loaded user hive; hives not currently
            // loaded are not touched.
            foreach (var userKeyName in subKeyNames)
            {
                Registry.Users.DeleteSubKey(userKeyName + BackSlash + guid, false);
            }
        }
    }
}
