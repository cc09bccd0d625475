/*
 * Drives a dialog that downloads a client installer from the configured application server and
 * then runs it. The constructor shows the server address and both version strings, then removes
 * any installer left at the ApplicationData path. ButtonYes_Click starts a BackgroundWorker whose
 * DoWork begins an asynchronous WebClient download to that path. It then polls the volatile
 * downloadFinished flag until the completion handler sets it, while progress events are thinned
 * and passed to the UI through ReportProgress. updateStatus is shared by the cancel button, the
 * completion handler and RunWorkerCompleted, and decides whether the end shows an error, a
 * cancellation, or launches the installer and closes the window.
 */
using TeldaLor.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Controls;

namespace TeldaLor
{

    public partial class WindowUpdateCA : Window
    {

        #region declarations

        /// <summary>
        /// Created anew for each download in DoWork; ButtonLater_Click checks it for null and
        /// IsBusy to tell whether a download is running.
        /// </summary>
        private ExWebClient downloadWebClient;

        /// <summary>
        /// None lets a finished download proceed to installation; the other two values are set by
        /// the cancel button and the completion handler and read in RunWorkerCompleted.
        /// </summary>
        private enum CancelUpdate
        {
            None,
            UserCancelled,
            DownloadErrorOccurred,
        }

        // WebClient timeout bug
        private class ExWebClient : WebClient
        {
            /// <summary>
            /// https://stackoverflow.com/a/3052476
            /// </summary>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                // Every request made by this client gets a 10000 ms (10 second) timeout instead of
                // the WebRequest default.
                w.Timeout = 10000;
                return w;
            }
        }

        /// <summary>
        /// This initial instance is replaced in InitializeDownloadWorker before any download
        /// starts.
        /// </summary>
        private BackgroundWorker downloadWorker = new BackgroundWorker();

        private CancelUpdate updateStatus;
        /// <summary>
        /// Counts DownloadProgressChanged events so that only every 500th one is reported.
        /// </summary>
        private int counter;
        /// <summary>
        /// volatile because the completion handler sets it on another thread while DoWork polls it.
        /// </summary>
        private volatile bool downloadFinished;

        TeldaLor.Properties.Settings settings = TeldaLor.Properties.Settings.Default;
        #endregion

        #region Constructor
        public WindowUpdateCA(string server_version, string plugin_version)
        {
            InitializeComponent();

            serverIP.Text = settings.ApplicationServerAddress;
            onexVersion.Text = server_version;
            pluginVersion.Text = plugin_version;

            progressBar.Visibility = System.Windows.Visibility.Hidden;
            progressLabel.Visibility = System.Windows.Visibility.Hidden;

            try
            {
                // Removes an installer left by an earlier download; any I/O error is ignored and
                // the dialog still opens.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe"))
                {
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe");
                }
            }
            catch { }
        }
        #endregion

        #region private method
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs Close synchronously on the window's thread; ButtonLater_Click
            // and RunWorkerCompleted also close the window through this method.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(this.Close));
        }

        private void CustomBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Lets the window be dragged by a left press anywhere that a child control does not
            // handle.
            this.DragMove();
        }



        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            // Shows the progress UI at 0% and turns the Later button into Cancel; ButtonYes stays
            // disabled, so only one download can be started from this window.
            this.progressBar.Visibility = System.Windows.Visibility.Visible;
            this.progressLabel.Visibility = System.Windows.Visibility.Visible;
            ButtonYes.IsEnabled = false;
            this.ButtonLater.Content = ACAUtility.ResourceStrings["String_Cancel"].ToString();
            this.progressLabel.Text = string.Format(ACAUtility.ResourceStrings["String_Downloading"].ToString(), 0);

            Thread.Sleep(100);

            this.InitializeDownloadWorker();
        }

        private void InitializeDownloadWorker()
        {
            // A new worker is created on the UI thread each time, so its ProgressChanged and
            // RunWorkerCompleted handlers run on that thread and may touch the controls.
            this.downloadWorker = new BackgroundWorker();
            this.downloadWorker.WorkerReportsProgress = true;
            this.downloadWorker.WorkerSupportsCancellation = true;

            this.downloadWorker.DoWork += new DoWorkEventHandler(this.downloadWorker_DoWork);
            this.downloadWorker.ProgressChanged += (this.downloadWorker_ProgressChanged);
            this.downloadWorker.RunWorkerCompleted += (this.downloadWorker_RunWorkerCompleted);

            this.downloadWorker.RunWorkerAsync();
        }

        private void downloadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The value comes either from downloadWebClient_DownloadProgressChanged or from the
            // final 100 reported by the completion handler.
            this.progressBar.Value = Convert.ToDouble(e.ProgressPercentage);

            this.progressLabel.Text = string.Format(ACAUtility.ResourceStrings["String_Downloading"].ToString(), e.ProgressPercentage);
        }


        private void downloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error keeps the window open with a red bar; cancellation and success both close
            // it after two seconds.
            if (this.updateStatus == CancelUpdate.DownloadErrorOccurred)
            {
                this.progressLabel.Text = ACAUtility.ResourceStrings["String_Download_Error"].ToString();
                this.progressBar.Foreground = System.Windows.Media.Brushes.Red;
            }
            else if (this.updateStatus == CancelUpdate.UserCancelled)
            {
                this.progressLabel.Text = ACAUtility.ResourceStrings["String_User_Cancelled"].ToString();
            }
            else
            {
                this.progressLabel.Text = ACAUtility.ResourceStrings["String_Launching_Installation"].ToString();
                // Reached only when updateStatus is still None, so the downloaded file is started
                // with fixed command-line switches.
                Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe", "/s /v\"/qn\"");
            }

            if (this.updateStatus != CancelUpdate.DownloadErrorOccurred)
            {
                // The sleep runs on the UI thread, so the window holds its final message without
                // responding for two seconds before closing.
                Thread.Sleep(2000);
                this.CloseButton_Click(this.CloseButton, new RoutedEventArgs());
            }

        }

        private void downloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; a fresh ExWebClient is attached to this download's progress
            // and completion handlers.
            this.downloadWebClient = new ExWebClient();
            this.downloadWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(this.downloadWebClient_DownloadProgressChanged);
            this.downloadWebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(this.downloadWebClient_DownloadFileCompleted);

            // Download client.
            this.counter = 0;
            // Reset before the download starts so the wait loop below does not exit on a flag left
            // from an earlier run.
            this.downloadFinished = false;
            string url = "";
            // The scheme follows UseSecureMode, and the host and port from settings fill {0} and
            // {1} of the same path.
            if (settings.UseSecureMode)
            {
                url = string.Format("https://{0}:{1}/inyama/installer/desktopclient", settings.ApplicationServerAddress, settings.ApplicationServerPort);
            }
            else
            {
                url = string.Format("http://{0}:{1}/inyama/installer/desktopclient", settings.ApplicationServerAddress, settings.ApplicationServerPort);
            }
            this.downloadWebClient.DownloadFileAsync(new Uri(url), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe");
            // DownloadFileAsync returns at once; polling every 100 ms keeps DoWork alive, so
            // RunWorkerCompleted fires only after the completion handler has set updateStatus and
            // downloadFinished.
            while (!this.downloadFinished)
            {
                Thread.Sleep(100);
            }
        }


        private void downloadWebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.counter++;
            if (this.counter % 500 == 0)
            {
                // Megabytes received are divided by 60, multiplied by 100 and rounded through the
                // "00" format: 15728640 bytes is 15 MB, 15 / 60 * 100 = 25, formatted "25" and
                // reported as 25.
                int progressPercentage = Convert.ToInt16((e.BytesReceived / 1024f / 1024f / 60f * 100f).ToString("00"));
                this.downloadWorker.ReportProgress(progressPercentage);
            }
        }

        private void downloadWebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // A clean finish reports 100 only if the user has not cancelled in the meantime.
                if (this.updateStatus == CancelUpdate.None)
                {
                    this.downloadWorker.ReportProgress(100);
                }
            }
            else if (!e.Cancelled)
            {
                // A cancelled download skips this and keeps the UserCancelled value the cancel
                // button stored; any other failure becomes DownloadErrorOccurred.
                this.updateStatus = CancelUpdate.DownloadErrorOccurred;
            }
            // Set in every branch, which releases the wait loop in DoWork.
            this.downloadFinished = true;
        }

        private void ButtonLater_Click(object sender, RoutedEventArgs e)
        {
            bool needCloseWindow = false;
            // While a download is running, the button cancels it and leaves the window open for
            // RunWorkerCompleted to close; otherwise it closes the window directly.
            if (this.downloadWebClient != null && this.downloadWebClient.IsBusy)
            {
                this.updateStatus = CancelUpdate.UserCancelled;
                this.downloadWebClient.CancelAsync();
            }
            else
            {
                needCloseWindow = true;
            }

            try
            {
                if (updateStatus == CancelUpdate.UserCancelled)
                {
                    // Waits two seconds on the UI thread so the cancelled download can stop before
                    // the partial file is deleted; a failed delete is swallowed by the catch.
                    Thread.Sleep(2000);
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe"))
                    {
                        File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Galdevia\\IP Office\\GaldeviaOneXDesktopClients.exe");
                    }
                }
            }
            catch
            {
            }
            
            if (needCloseWindow == true) 
                this.CloseButton_Click(sender, e);
        }

        private bool CertificateValidationCallback(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool returnValue = false;
            bool sslError = true;

            try
            {
                if (sslPolicyErrors == SslPolicyErrors.None ||
                    (sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    sslError = false;
                }

                // Returns false when the current time is outside the certificate's effective and
                // expiration dates; a date string that fails to parse also ends in false through
                // the catch.
                DateTime expirationTime = DateTime.Parse(certification.GetExpirationDateString());
                DateTime effectiveTime = DateTime.Parse(certification.GetEffectiveDateString());
                if (effectiveTime > DateTime.Now || expirationTime < DateTime.Now)
                {
                    returnValue = false;
                    return returnValue;
                }

                if (sslError == false)
                    returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }
        #endregion
    }
}
