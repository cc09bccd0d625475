/*
 * Picks the process culture at startup and wires application-wide exception logging. The
 * constructor first maps the thread's current two-letter language to one fixed culture. It then
 * checks the user's Geo registry value through IsLocationJapan. When region and language disagree
 * about Japan, it registers and switches to a custom culture (en-JP or ja-US) built from en-US and
 * US region data; otherwise it applies the mapped culture. It then hooks Startup and both
 * unhandled-exception events. The handlers forward errors to MainWindow.Instance's logger only
 * when that window exists and is loaded.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TeldaLor
{
    public partial class App : Application
    {
        // Application-level events, such as Startup, Exit, and DispatcherUnhandledException
        // can be handled in this file.

        public static bool Is_Location_Japan = false;
        /// <summary>
        /// Runs before any window is created, so the cultures set on the current thread here are
        /// the ones the UI thread starts with; the exception handlers are attached only after the
        /// culture work finishes.
        /// </summary>
        public App()
        {
            #region set culture info
            // Fallback value kept when the lookup in the switch throws or when no case replaces
            // it.
            CultureInfo cultureInformation = CultureInfo.GetCultureInfo("en-US");
            try
            {
                // Only the language part decides the culture, e.g. de-AT and de-CH both become
                // de-DE, pt-PT becomes pt-BR, and an unlisted language such as fi goes to the
                // default en-US.
                switch (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "en":
                        // Every English variant ends as en-US: en-CA and en-US set it here, and
                        // others such as en-GB keep the en-US value assigned before the switch.
                        if(Thread.CurrentThread.CurrentCulture.Name == "en-CA" || Thread.CurrentThread.CurrentCulture.Name == "en-US")
                        {
                            cultureInformation = CultureInfo.GetCultureInfo("en-US");
                        }
                        break;
                    case "de":
                        cultureInformation = CultureInfo.GetCultureInfo("de-DE");
                        break;
                    case "es":
                        cultureInformation = CultureInfo.GetCultureInfo("es-ES");
                        break;
                    case "fr":
                        cultureInformation = CultureInfo.GetCultureInfo("fr-FR");
                        break;
                    case "it":
                        cultureInformation = CultureInfo.GetCultureInfo("it-IT");
                        break;
                    case "nl":
                        cultureInformation = CultureInfo.GetCultureInfo("nl-NL");
                        break;
                    case "pl":
                        cultureInformation = CultureInfo.GetCultureInfo("pl-PL");
                        break;
                    case "pt":
                        cultureInformation = CultureInfo.GetCultureInfo("pt-BR");
                        break;
                    case "ru":
                        cultureInformation = CultureInfo.GetCultureInfo("ru-RU");
                        break;
                    case "sv":
                        cultureInformation = CultureInfo.GetCultureInfo("sv-SE");
                        break;
                    case "tr":
                        cultureInformation = CultureInfo.GetCultureInfo("tr-TR");
                        break;
                    case "zh":
                        cultureInformation = CultureInfo.GetCultureInfo("zh-CN");
                        break;
                    case "ko":
                        cultureInformation = CultureInfo.GetCultureInfo("ko-KR");
                        break;
                    case "cs":
                        cultureInformation = CultureInfo.GetCultureInfo("cs-CZ");
                        break;
                    case "ja":
                        cultureInformation = CultureInfo.GetCultureInfo("ja-JP");
                        break;
                    default:
                        cultureInformation = CultureInfo.GetCultureInfo("en-US");
                        break;
                }

            }
            catch (Exception e)
            {
                // A failure is only written to the console; cultureInformation then keeps its last
                // value, which is en-US unless a case had already replaced it.
                Console.WriteLine(e.ToString());
            }
            // systemCulture is the culture applied in every branch that does not build a custom
            // one, including the outer catch below.
            CultureInfo systemCulture = cultureInformation;

            String customCulturePrefix = "";

            // Now set the CultureInfo for all instances of this application
            try
            {

                //If location is set to Japan, set CurrentCulture CurrentUICulture to en-JP
                if (IsLocationJapan())
                {
                    //Current Culture is not Japanese
                    if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName != "ja")
                    {
                        // Japan region with a non-Japanese language: builds a custom en-JP culture
                        // whose culture and region data are both copied from en-US and the US
                        // region.
                        CultureAndRegionInfoBuilder cultureEnJP = null;

                        cultureEnJP = new CultureAndRegionInfoBuilder(customCulturePrefix + "en-JP", CultureAndRegionModifiers.None);
                        CultureInfo englishCI = new CultureInfo("en-US");

                        cultureEnJP.LoadDataFromCultureInfo(englishCI);
                        RegionInfo NationRegion = new RegionInfo("US");
                        cultureEnJP.LoadDataFromRegionInfo(NationRegion);
                        try
                        {
                            // Whether Register succeeds or the catch unregisters the name,
                            // execution continues to the CultureInfo lines; if creating that
                            // culture throws, the outer catch falls back to systemCulture.
                            cultureEnJP.Register();
                        }
                        catch
                        {
                            // if the culture already exists, an exception is thrown,
                            // so, unregister it and try again
                            try { CultureAndRegionInfoBuilder.Unregister(customCulturePrefix + "en-JP"); }
                            catch { } // if it still throws an exception, we definitely have a problem
                        }

                        // UI culture and formatting culture are set together, so resource lookup
                        // and number or date formatting use the same culture.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(customCulturePrefix + "en-JP");
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(customCulturePrefix + "en-JP");
                    }
                    else
                    { // JA - JA with any location
                        // A Japanese language keeps the mapped ja-JP culture.
                        Thread.CurrentThread.CurrentUICulture = systemCulture;
                        Thread.CurrentThread.CurrentCulture = systemCulture;
                    }

                }
                else //Any Culture but location is not Japan
                {
                    // Outside Japan, a Japanese language is replaced by a custom ja-US culture
                    // filled the same way from en-US and US data, mirroring the en-JP branch.
                    if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "ja")
                    {
                        CultureAndRegionInfoBuilder cultureJaUS = null;

                        cultureJaUS = new CultureAndRegionInfoBuilder(customCulturePrefix + "ja-US", CultureAndRegionModifiers.None);
                        CultureInfo englishCI = new CultureInfo("en-US");

                        cultureJaUS.LoadDataFromCultureInfo(englishCI);

                        RegionInfo NationRegion = new RegionInfo("US");
                        cultureJaUS.LoadDataFromRegionInfo(NationRegion);

                        try
                        {
                            cultureJaUS.Register();
                        }
                        catch
                        {
                            // if the culture already exists, an exception is thrown,
                            // so, unregister it and try again
                            try { CultureAndRegionInfoBuilder.Unregister(customCulturePrefix + "ja-US"); }
                            catch { } // if it still throws an exception, we definitely have a problem
                        }

                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(customCulturePrefix + "ja-US");
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(customCulturePrefix + "ja-US");
                    }
                    else
                    {
                        // Any other combination applies the mapped culture, e.g. fr-CA outside
                        // Japan runs as fr-FR.
                        Thread.CurrentThread.CurrentUICulture = systemCulture;
                        Thread.CurrentThread.CurrentCulture = systemCulture;
                    }
                }
            }
            catch
            {
                // Any failure in the region check, the builder or CultureInfo creation lands here.
                // If only the UI culture was set before a throw, both are reset, so the thread
                // does not end with a mix of custom and mapped cultures.
                Thread.CurrentThread.CurrentUICulture = systemCulture;
                Thread.CurrentThread.CurrentCulture = systemCulture;
            }
            #endregion

            // App_Startup only shows MainWindow.Instance if something already created and loaded
            // it.
            this.Startup += new StartupEventHandler(App_Startup); //Event Handler

            // UI-thread exceptions are marked handled in DispatcherExceptionHandler so the
            // application keeps running; exceptions from other threads reach
            // DomainExceptionHandler, which only logs.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(DispatcherExceptionHandler);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(DomainExceptionHandler);

        }

        /// <summary>
        /// Logs the exception text when the main window is loaded and does nothing otherwise; it
        /// sets nothing that stops the process from terminating.
        /// </summary>
        public void DomainExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            if (TeldaLor.MainWindow.Instance != null && TeldaLor.MainWindow.Instance.IsLoaded)
            {
                TeldaLor.MainWindow.Instance.TeldaLorLogger.LogError("DomainExceptionHandler", args.ExceptionObject.ToString());
            }
        }

        public void DispatcherExceptionHandler(object source, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            // Idealy, we should handle excepitons and pass it to MainWindow for error handling. 
            // But this method will effect on the user experiance, so keep using current way.
            // handle exception here, to prevent program crash 
            try
            {
                // Logging is skipped when the main window is missing or not yet loaded, but the
                // exception is still marked handled.
                if (TeldaLor.MainWindow.Instance != null && TeldaLor.MainWindow.Instance.IsLoaded)
                {
                    TeldaLor.MainWindow.Instance.TeldaLorLogger.LogError("DispatcherExceptionHandler", args.Exception.ToString());
                }
                // If LogError throws OutOfMemoryException, this line is skipped and the exception
                // stays unhandled; any other exception from LogError leaves the handler.
                args.Handled = true;
            }
            catch (OutOfMemoryException)
            {
                // Ignore
            }
        }

        [STAThread]
        private void App_Startup(object sender, StartupEventArgs e)
        {
            #region Start the First Window
            // Shows the main window only when an instance already exists and is loaded; otherwise
            // this handler does nothing.
            if (TeldaLor.MainWindow.Instance != null && TeldaLor.MainWindow.Instance.IsLoaded)
            {
                TeldaLor.MainWindow.Instance.Show();
            }
            #endregion
        }

        // To detect if the plugin is installed in Japan
        private bool IsLocationJapan()
        {
            try
            {
                // Reads the per-user region setting; a missing key, a missing Nation value or any
                // registry error all count as not Japan.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International\Geo");
                if (regKey != null)
                {

                    object value = regKey.GetValue("Nation");
                    // Compares the value's string form with "122", so a numeric value and a string
                    // value holding 122 both match.
                    if (value != null && (value.ToString() == "122"))
                    {
                        // The static flag is only ever set to true here; a later call that returns
                        // false leaves it unchanged.
                        App.Is_Location_Japan = true;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

    }
}
