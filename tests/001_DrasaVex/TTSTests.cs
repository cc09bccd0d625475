namespace Clients.Tests.DrasaVex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using global::DrasaVex;
    using Xunit;

    /// <summary>
    /// TTS driven as 002 drives it. The speech stand-in writes each utterance as a WAV file into the
    /// folder SPEECH_WAV_DIR names and records it in spoken.txt there; the tests read both.
    /// </summary>
    public class TTSTests : IDisposable
    {
        // Lasts about two seconds, long enough to hold the lower tiers back while it is spoken.
        private const string LongMessage = "Incoming call from the front desk, line two.";

        /// <summary>
        /// xunit makes a new instance for each test, so each test gets a fresh folder and an empty
        /// record.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tts-" + Guid.NewGuid().ToString("N"));

        private readonly TTS tts;

        public TTSTests()
        {
            Directory.CreateDirectory(this.folder);
            Environment.SetEnvironmentVariable("SPEECH_WAV_DIR", this.folder);
            this.tts = new TTS();
        }

        public void Dispose()
        {
            this.tts.IsEnabled = false;
            Directory.Delete(this.folder, true);
        }

        #region Jobs

        [Fact]
        public void EnableSpeaksAndDisableStops()
        {
            this.Enable(true);
            Assert.True(this.tts.IsEnabled);
            this.tts.PromptMedium("on");
            // Spoken(1) waits for the first record, then fails if a second WAV appears during its
            // half-second settle.
            Assert.Equal("on", this.Spoken(1)[0].Text);

            this.Enable(false);
            this.tts.PromptMedium("off");
            Assert.False(this.tts.IsEnabled);
            // The record already holds one line, so this only settles and asserts that "off"
            // produced no second WAV.
            this.Spoken(1);
        }

        [Theory]
        [InlineData("High")]
        [InlineData("Low")]
        public void EachPrioritySpeaksItsMessage(string priority)
        {
            this.Enable(true);
            if (priority == "High")
            {
                this.tts.PromptHigh("priority");
            }
            else
            {
                this.tts.PromptLow("priority");
            }

            Assert.Equal("priority", this.Spoken(1)[0].Text);
        }

        [Fact]
        public void PlayLastReplaysTheLastMessage()
        {
            this.Enable(true);
            this.tts.PromptLow("first");
            this.Spoken(1);
            this.tts.PlayLast();
            // The replay adds a second record with the same text, not a changed one.
            Assert.Equal(new[] { "first", "first" }, this.Spoken(2).Select(s => s.Text));
        }

        [Fact]
        public void MuteSilencesAndUnmuteRestoresTheVolume()
        {
            this.Enable(true);
            this.tts.VoiceVolume = 80;
            this.tts.PromptHigh("volume");
            this.Spoken(1);

            this.tts.MuteUnmute();
            Assert.Equal(0, this.tts.VoiceVolume);
            this.tts.PromptHigh("volume");
            // The muted prompt is still spoken and recorded, so it counts as the second WAV.
            this.Spoken(2);

            this.tts.MuteUnmute();
            Assert.Equal(80, this.tts.VoiceVolume);
            this.tts.PromptHigh("volume");
            List<Utterance> spoken = this.Spoken(3);
            // A peak of 0 means every sample of the muted utterance is zero. Equal peaks for the
            // first and third utterances show that unmuting restored the volume of 80.
            Assert.Equal(0, spoken[1].Peak);
            Assert.True(spoken[0].Peak > 0);
            Assert.Equal(spoken[0].Peak, spoken[2].Peak);
        }

        [Fact]
        public void RateAndVolumeChangeTheSpeech()
        {
            this.Enable(true);
            this.tts.PromptHigh("rate and volume");
            this.Spoken(1);

            this.tts.VoiceSpeed = 10;
            this.tts.VoiceVolume = 40;
            this.tts.PromptHigh("rate and volume");
            List<Utterance> spoken = this.Spoken(2);
            Assert.Equal(10, this.tts.VoiceSpeed);
            Assert.Equal(40, this.tts.VoiceVolume);
            // The bounds are loose on purpose. The faster utterance must last less than half as
            // long, and the quieter one must peak below 60 percent of the first.
            Assert.True(spoken[1].Seconds < spoken[0].Seconds / 2);
            Assert.True(spoken[1].Peak < spoken[0].Peak * 0.6);
        }

        [Fact]
        public void CurrentVoiceSpeaksTheMessages()
        {
            IVoice voice = this.tts.Voices.Last();
            this.tts.CurrentVoice = voice;
            this.Enable(true);
            this.tts.PromptHigh("voice");
            Assert.Same(voice, this.tts.CurrentVoice);
            Assert.Equal(voice.Name, this.Spoken(1)[0].Voice);
        }

        [Fact]
        public void PlaySampleSpeaksBeforeReturningAndKeepsTheCurrentVoice()
        {
            this.tts.CurrentVoice = this.tts.Voices[0];
            this.Enable(true);
            this.tts.PlaySample("sample", this.tts.Voices.Last(), 50, 0);
            // This uses Read, not Spoken, because PlaySample must return only after its sample is
            // recorded, so exactly one line must already be there.
            Assert.Equal(this.tts.Voices.Last().Name, this.Read().Single().Voice);

            this.tts.PromptHigh("after");
            Assert.Equal(this.tts.Voices[0].Name, this.Spoken(2)[1].Voice);
        }

        #endregion

        #region Rules

        [Fact]
        public void OutOfRangeRateAndVolumeSpeakAtNormalRateAndHalfVolume()
        {
            this.Enable(true);
            this.tts.VoiceVolume = 50;
            this.tts.PromptHigh("range");
            this.Spoken(1);

            this.tts.VoiceSpeed = 15;
            this.tts.VoiceVolume = 120;
            this.tts.PromptHigh("range");
            List<Utterance> spoken = this.Spoken(2);
            Assert.Equal(15, this.tts.VoiceSpeed);
            Assert.Equal(120, this.tts.VoiceVolume);
            // The out-of-range values stay readable as set, but the WAV must match the
            // normal-rate, volume-50 one byte for byte.
            Assert.Equal(File.ReadAllBytes(spoken[0].Wav), File.ReadAllBytes(spoken[1].Wav));
        }

        [Fact]
        public void LowTierKeepsOnlyTheNewestMessage()
        {
            this.Enable(true);
            // Two long high prompts. While the first plays, the second waits, which keeps the low
            // tier held back long enough to queue into.
            this.tts.PromptHigh(LongMessage);
            this.tts.PromptHigh(LongMessage);
            this.WaitUntilSpeaking(1);
            this.tts.PromptLow("older");
            // The second long prompt has begun, so "older" is still waiting when "newer" replaces
            // it.
            this.WaitUntilSpeaking(2);
            this.tts.PromptLow("newer");
            Assert.Equal(new[] { LongMessage, LongMessage, "newer" }, this.Spoken(3).Select(s => s.Text));
        }

        [Fact]
        public void QueuedMessagesAreDroppedOnDisable()
        {
            this.Enable(true);
            this.tts.PromptHigh(LongMessage);
            this.tts.PromptHigh(LongMessage);
            this.WaitUntilSpeaking(1);
            this.tts.PromptMedium("queued");
            this.WaitUntilSpeaking(2);
            // Disabling while "queued" is held back must discard it; it is missing from the
            // expected list.
            this.Enable(false);
            this.Enable(true);
            this.tts.PromptLow("again");
            Assert.Equal(new[] { LongMessage, LongMessage, "again" }, this.Spoken(3).Select(s => s.Text));
        }

        [Fact]
        public void HigherTierHoldsBackTheLowerOnes()
        {
            this.Enable(true);
            this.tts.PromptHigh(LongMessage);
            this.WaitUntilSpeaking(1);
            this.tts.PromptMedium("medium");
            this.WaitUntilSpeaking(2);
            this.tts.PromptLow("low");
            List<Utterance> spoken = this.Spoken(3);
            Assert.Equal(new[] { LongMessage, "medium", "low" }, spoken.Select(s => s.Text));
            // Called is when Speak was entered, and End is when its record was written. If a lower
            // message were handed over early, it would wait inside the locked synthesizer, and its
            // Called would fall before the previous End.
            Assert.True(spoken[1].Called >= spoken[0].End);
            Assert.True(spoken[2].Called >= spoken[1].End);
        }

        [Fact]
        public void EnablingAgainAddsNoSecondSpeaker()
        {
            // Repeated enabling must not start a second speaker. Otherwise the two medium prompts
            // could be handed over while the long one plays, and the ordering check below would
            // catch it.
            this.Enable(true);
            this.Enable(true);
            this.Enable(false);
            this.Enable(true);
            this.Enable(true);
            this.tts.PromptHigh(LongMessage);
            this.WaitUntilSpeaking(1);
            this.tts.PromptMedium("medium one");
            this.tts.PromptMedium("medium two");
            List<Utterance> spoken = this.Spoken(3);
            for (int i = 1; i < spoken.Count; i++)
            {
                Assert.True(spoken[i].Called >= spoken[i - 1].End, spoken[i].Text + " was handed over while " + spoken[i - 1].Text + " was spoken");
            }
        }

        [Fact]
        public void PlayLastBeforeAnyMessageLosesNoHighMessage()
        {
            this.Enable(true);
            // PlayLast is called with nothing spoken yet; the high prompt after it must still be
            // the only utterance.
            this.tts.PlayLast();
            this.tts.PromptHigh("after");
            Assert.Equal("after", this.Spoken(1).Single().Text);
        }

        #endregion

        #region Helpers

        // Sets IsEnabled with no SynchronizationContext, as on a plain thread: xunit's context would count
        // the workers' BackgroundWorker operations and wait for them to end before ending the test.
        private void Enable(bool value)
        {
            // The caller's context is saved and put back after the property is set.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            this.tts.IsEnabled = value;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Waits until count utterances are recorded, then checks that no further one starts.
        private List<Utterance> Spoken(int count)
        {
            // Polls the record for up to 20 seconds in 50 ms steps.
            for (int waited = 0; waited < 20000 && this.Read().Count < count; waited += 50)
            {
                Thread.Sleep(50);
            }

            // The settle lets any unexpected utterance start. WAVs are counted rather than records
            // because a WAV appears as soon as speaking begins.
            Thread.Sleep(500);
            Assert.Equal(count, Directory.GetFiles(this.folder, "*.wav").Length);
            return this.Read();
        }

        // Waits until count utterances have begun (a WAV file is written at the start of each).
        private void WaitUntilSpeaking(int count)
        {
            // A timeout here asserts nothing; the later Spoken call reports a wrong count.
            for (int waited = 0; waited < 20000 && Directory.GetFiles(this.folder, "*.wav").Length < count; waited += 10)
            {
                Thread.Sleep(10);
            }
        }

        private List<Utterance> Read()
        {
            string record = Path.Combine(this.folder, "spoken.txt");
            if (!File.Exists(record))
            {
                return new List<Utterance>();
            }

            using (StreamReader reader = new StreamReader(new FileStream(record, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Splitting on newline leaves a trailing empty entry, which is dropped, as is any
                // line without five tab fields. The two times are in round-trip "o" format.
                return reader.ReadToEnd().Split('\n').Select(line => line.Split('\t')).Where(field => field.Length == 5)
                    .Select(field => new Utterance(Path.Combine(this.folder, field[0]), DateTime.Parse(field[1]), DateTime.Parse(field[2]), field[3], field[4])).ToList();
            }
        }

        /// <summary>
        /// One line of spoken.txt with the loudest sample and the length of its WAV file.
        /// </summary>
        private class Utterance
        {
            public Utterance(string wav, DateTime called, DateTime end, string voice, string text)
            {
                this.Wav = wav;
                this.Called = called;
                this.End = end;
                this.Voice = voice;
                this.Text = text;
                byte[] data = File.ReadAllBytes(wav);
                // Reads little-endian 16-bit samples from byte 44 on, after the header. For
                // samples -300 and 120, Peak is 300.
                for (int i = 44; i + 1 < data.Length; i += 2)
                {
                    this.Peak = Math.Max(this.Peak, Math.Abs((int)BitConverter.ToInt16(data, i)));
                }

                // For example, a 44144-byte file at 22050 Hz gives (44144 - 44) / 2 / 22050 = 1
                // second.
                this.Seconds = (data.Length - 44) / 2.0 / BitConverter.ToInt32(data, 24);
            }

            public string Wav { get; }

            public DateTime Called { get; }

            public DateTime End { get; }

            public string Voice { get; }

            public string Text { get; }

            public int Peak { get; }

            public double Seconds { get; }
        }

        #endregion
    }
}
