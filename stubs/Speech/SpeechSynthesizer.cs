// Stand-in for System.Speech.Synthesis (the Windows speech API, absent from Mono): speaks through
// espeak-ng. When the environment variable SPEECH_WAV_DIR names a folder, each utterance is written
// there as a WAV file instead of being played, and a line "file, called, end, voice, text" is added
// to spoken.txt in that folder (called: when Speak was called).
namespace System.Speech.Synthesis
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;

    public enum VoiceGender
    {
        NotSet,
        Male,
        Female
    }

    /// <summary>
    /// An espeak-ng voice: Id is the voice file espeak-ng is given with -v.
    /// </summary>
    public class VoiceInfo
    {
        internal VoiceInfo(string name, string id, CultureInfo culture, VoiceGender gender)
        {
            this.Name = name;
            this.Id = id;
            this.Culture = culture;
            this.Gender = gender;
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public CultureInfo Culture { get; private set; }

        public VoiceGender Gender { get; private set; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(VoiceInfo voiceInfo)
        {
            this.VoiceInfo = voiceInfo;
        }

        public VoiceInfo VoiceInfo { get; private set; }
    }

    /// <summary>
    /// Collects the text of one prompt.
    /// </summary>
    public class PromptBuilder
    {
        private readonly StringBuilder text = new StringBuilder();

        public void AppendText(string textToSpeak)
        {
            this.text.Append(textToSpeak);
        }

        public override string ToString()
        {
            return this.text.ToString();
        }
    }

    /// <summary>
    /// Runs espeak-ng once per utterance; Speak returns when it has been spoken. One synthesizer speaks one
    /// prompt at a time: calls on one instance wait for each other, as a sound device plays them.
    /// </summary>
    public class SpeechSynthesizer : IDisposable
    {
        private static readonly object recordLock = new object();

        private static int utterances;

        // Folder for the WAV files, read once when the synthesizer is made.
        private readonly string wavFolder = Environment.GetEnvironmentVariable("SPEECH_WAV_DIR");

        private int rate;

        private int volume = 100;

        private VoiceInfo voice;

        /// <summary>Speaking rate, -10 (a third of normal) to 10 (three times normal).</summary>
        public int Rate
        {
            get
            {
                return this.rate;
            }

            set
            {
                if (value < -10 || value > 10)
                {
                    throw new ArgumentOutOfRangeException("value", "Rate must be between -10 and 10.");
                }

                this.rate = value;
            }
        }

        /// <summary>Volume, 0 to 100; given to espeak-ng as its amplitude (100 is its normal level).</summary>
        public int Volume
        {
            get
            {
                return this.volume;
            }

            set
            {
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("value", "Volume must be between 0 and 100.");
                }

                this.volume = value;
            }
        }

        /// <summary>
        /// The voices of "espeak-ng --voices"; MBROLA voices only when MBROLA is installed.
        /// </summary>
        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices()
        {
            List<InstalledVoice> voices = new List<InstalledVoice>();
            ProcessStartInfo start = new ProcessStartInfo("espeak-ng", "--voices") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process espeak = Process.Start(start))
            {
                // Columns: Pty, Language, Age/Gender, VoiceName, File, Other Languages.
                espeak.StandardOutput.ReadLine();
                string line;
                while ((line = espeak.StandardOutput.ReadLine()) != null)
                {
                    string[] column = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (column.Length < 5 || (column[4].StartsWith("mb/") && !Directory.Exists("/usr/share/mbrola")))
                    {
                        continue;
                    }

                    string gender = column[2].Substring(column[2].IndexOf('/') + 1);
                    voices.Add(new InstalledVoice(new VoiceInfo(column[3], column[4], GetCulture(column[1]), gender == "M" ? VoiceGender.Male : gender == "F" ? VoiceGender.Female : VoiceGender.NotSet)));
                }

                espeak.WaitForExit();
            }

            return voices.AsReadOnly();
        }

        public void SelectVoice(string name)
        {
            foreach (InstalledVoice installed in this.GetInstalledVoices())
            {
                if (installed.VoiceInfo.Name == name)
                {
                    this.voice = installed.VoiceInfo;
                    return;
                }
            }

            throw new ArgumentException("No installed voice is named " + name + ".", "name");
        }

        public void Speak(PromptBuilder promptBuilder)
        {
            this.Speak(promptBuilder.ToString());
        }

        public void Speak(string textToSpeak)
        {
            this.SpeakInTurn(textToSpeak, DateTime.Now);
        }

        // Locks this instance, so a call waits here until the prompt before it has been spoken.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void SpeakInTurn(string textToSpeak, DateTime called)
        {
            DateTime begun = DateTime.Now;
            string wav = null;
            string arguments = string.Format(CultureInfo.InvariantCulture, "--stdin -b 1 -s {0} -a {1}", (int)(175 * Math.Pow(3, this.rate / 10.0)), this.volume);
            if (this.voice != null)
            {
                arguments += " -v " + this.voice.Id;
            }

            if (!string.IsNullOrEmpty(this.wavFolder))
            {
                Directory.CreateDirectory(this.wavFolder);
                wav = Path.Combine(this.wavFolder, string.Format("{0:HHmmssfff}-{1:D4}.wav", begun, Interlocked.Increment(ref utterances)));
                arguments += " -w \"" + wav + "\"";
            }

            using (Process espeak = Process.Start(new ProcessStartInfo("espeak-ng", arguments) { UseShellExecute = false, RedirectStandardInput = true }))
            {
                byte[] text = Encoding.UTF8.GetBytes(textToSpeak ?? string.Empty);
                espeak.StandardInput.BaseStream.Write(text, 0, text.Length);
                espeak.StandardInput.Close();
                espeak.WaitForExit();
                if (espeak.ExitCode != 0)
                {
                    throw new InvalidOperationException("espeak-ng ended with exit code " + espeak.ExitCode + ".");
                }
            }

            if (wav != null)
            {
                // A sound device would take as long as the utterance lasts, so wait out the rest of the
                // WAV's length (16-bit mono samples after a 44-byte header, sample rate at byte 24).
                byte[] data = File.ReadAllBytes(wav);
                TimeSpan left = TimeSpan.FromSeconds((data.Length - 44) / 2.0 / BitConverter.ToInt32(data, 24)) - (DateTime.Now - begun);
                if (left > TimeSpan.Zero)
                {
                    Thread.Sleep(left);
                }

                lock (recordLock)
                {
                    File.AppendAllText(Path.Combine(this.wavFolder, "spoken.txt"), string.Format("{0}\t{1:o}\t{2:o}\t{3}\t{4}\n", Path.GetFileName(wav), called, DateTime.Now, this.voice == null ? string.Empty : this.voice.Name, (textToSpeak ?? string.Empty).Replace('\n', ' ')));
                }
            }
        }

        public void Dispose()
        {
        }

        // The culture of an espeak-ng language such as en-gb-scotland: the longest leading part that
        // names a culture (en-GB), else the invariant culture.
        private static CultureInfo GetCulture(string language)
        {
            for (string tag = language; tag.Length > 0; tag = tag.Substring(0, Math.Max(tag.LastIndexOf('-'), 0)))
            {
                try
                {
                    return new CultureInfo(tag);
                }
                catch (ArgumentException)
                {
                }
            }

            return CultureInfo.InvariantCulture;
        }
    }
}
