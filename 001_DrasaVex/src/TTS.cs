namespace DrasaVex
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Speech.Synthesis;
    using System.Threading;
    using DesktopIntegration.Adapter;

    /// <summary>
    /// Plays queued messages on three background workers, one per priority; the gate events let a
    /// higher tier hold back the lower tiers until its own queue runs empty.
    /// </summary>
    public class TTS : ITTS
    {
        // Lock object for low priority queue
        static readonly object lockLowObject = new object();

        /// <summary>
        /// Guards mediumMessagesQueue; each queue has its own lock so enqueuing one tier never
        /// blocks another.
        /// </summary>
        static readonly object lockMedObject = new object();

        /// <summary>
        /// Guards highMessagesQueue.
        /// </summary>
        static readonly object lockHighObject = new object();


        private ILogger galdeviaTTSLogger = LoggingService.GetLogger(typeof(TTS), "GaldeviaTTS");


        // Object for knowing TTS is enabled or not
        private bool isEnabled;

        // Stack for low priority messages: the newest is played and the older ones are dropped
        private Stack<string> lowMessagesStack;

        // Queue for medium priority messsages
        private Queue<string> mediumMessagesQueue;

        // Queue for high priority messages
        private Queue<string> highMessagesQueue;

        // Object to hold lastly played message
        private string lastPlayedMessage;

        // Worker to play low priority messsages
        private BackgroundWorker playMessagesLow;

        // Worker to play medium priority messsages
        private BackgroundWorker playMessagesMedium;

        // Worker to play high priority messsages
        private BackgroundWorker playMessagesHigh;

        // Synthesizer object
        private SpeechSynthesizer speechSynthesizer;

        // Current voice object
        private IVoice currentVoice;

        // Voices List;
        private List<IVoice> voices;

        // Event object for low priority playing thread
        private ManualResetEventSlim lowMessageReceivedEvent;

        // Event object for Medium priority playing thread
        private ManualResetEventSlim medMessageReceivedEvent;

        // Event object for high priority playing thread
        private ManualResetEventSlim highMessageReceivedEvent;

        // To check med and low worker threads synchronus and stop low
        private ManualResetEventSlim medToLowMessageReceivedEvent;
        /// <summary>
        /// Open while no high message is pending; PlayHigh closes it to hold the medium worker and
        /// reopens it when its queue is empty.
        /// </summary>
        private ManualResetEventSlim highToMedMessageReceivedEvent;
        /// <summary>
        /// Gate from the high worker to the low worker, opened and closed together with
        /// highToMedMessageReceivedEvent.
        /// </summary>
        private ManualResetEventSlim highToLowMessageReceivedEvent;

        // Object to hold lastly played volume. Used mute and unmute options.
        private int lastVolume;

        /// <summary>
        /// Keeps the last requested value even when it is out of range, so the getter can differ
        /// from the synthesizer's Volume.
        /// </summary>
        private int voiceVolume;

        /// <summary>
        /// Keeps the last requested value even when it is out of range, so the getter can differ
        /// from the synthesizer's Rate.
        /// </summary>
        private int voiceSpeed;

        public ILogger GaldeviaTTSLogger
        {
            get
            {
                return this.galdeviaTTSLogger;
            }
        }

        #region Properties

        //  Setget implementation of voice speed
        public int VoiceSpeed
        {
            get
            {
                return this.voiceSpeed;
            }

            set
            {
                // SpeechSynthesizer.Rate accepts -10 to 10; any other value is stored as given but
                // the synthesizer falls back to the normal rate 0, e.g. 15 is stored but speech
                // runs at 0.
                if (value>=-10 && value<=10)
                {
                    this.voiceSpeed = value;
                    this.speechSynthesizer.Rate = value;
                }
                else
                {
                    this.voiceSpeed = value;
                    this.speechSynthesizer.Rate = 0;
                }
            }
        }

        // Setget implementation of voice volume 
        public int VoiceVolume
        {
            get
            {
                return this.voiceVolume;
            }

            set
            {
                // SpeechSynthesizer.Volume accepts 0 to 100; any other value is stored as given
                // but the synthesizer plays at 50, e.g. 120 is stored but speech plays at 50.
                if(value>=0 && value<=100)
                {
                    this.voiceVolume = value;
                    this.speechSynthesizer.Volume = value;
                }
                else
                {
                    this.voiceVolume = value;
                    this.speechSynthesizer.Volume = 50;
                }
            }
        }

        // Setget implementation of isEnabled
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                // Queues are cleared before the workers are disposed, so anything already queued
                // is dropped rather than played after disabling.
                if (!value)
                {
                    this.ClearLists();
                    this.StopThreads();
                }
                else if (!this.isEnabled)
                {
                    // Workers start only when speech was off, so enabling again adds none; the
                    // flag is set only after they start.
                    this.StartThreads();
                }

                this.isEnabled = value;
            }
        }

        // Setget implementation of voice
        public IVoice CurrentVoice
        {
            get
            {
                return this.currentVoice;
            }

            set
            {
                this.currentVoice = value;
                // SelectVoice matches by the voice's Name, so the voice must be installed on this
                // machine.
                this.speechSynthesizer.SelectVoice(this.currentVoice.Name);
            }
        }

        public List<IVoice> Voices
        {
            get
            {
                return this.voices;
            }
        }

        #endregion

        #region Privagte Methods

        // Method to start threads
        private void StartThreads()
        {
            this.GaldeviaTTSLogger.LogDebug("StartThreads", "Started");
            this.playMessagesLow = new BackgroundWorker();
            this.playMessagesLow.WorkerSupportsCancellation = true;
            this.playMessagesLow.DoWork += this.PlayLow;
            this.playMessagesLow.RunWorkerAsync();
            this.playMessagesMedium = new BackgroundWorker();
            this.playMessagesMedium.WorkerSupportsCancellation = true;
            this.playMessagesMedium.DoWork += this.PlayMedium;
            this.playMessagesMedium.RunWorkerAsync();
            this.playMessagesHigh = new BackgroundWorker();
            this.playMessagesHigh.WorkerSupportsCancellation = true;
            this.playMessagesHigh.DoWork += this.PlayHigh;
            this.playMessagesHigh.RunWorkerAsync();
            this.GaldeviaTTSLogger.LogDebug("StartThreads", "Completed");
        }

        // Method to clear all message queues
        private void ClearLists()
        {
            this.GaldeviaTTSLogger.LogDebug("ClearLists", "Started");
            lock (lockLowObject) { this.lowMessagesStack.Clear(); }
            lock (lockMedObject) { this.mediumMessagesQueue.Clear(); }
            lock (lockHighObject) { this.highMessagesQueue.Clear(); }
            this.GaldeviaTTSLogger.LogDebug("ClearLists", "Completed");
        }

        // Method to stop threads
        private void StopThreads()
        {
            try
            {
                this.GaldeviaTTSLogger.LogDebug("StopThreads", "Started");
                if (this.playMessagesLow != null)
                {
                    // Dispose does not end the loop in DoWork; CancelAsync marks each worker, and
                    // setting the events below wakes it to see that and return.
                    this.playMessagesLow.CancelAsync();
                    this.playMessagesLow.Dispose();
                }

                if (this.playMessagesMedium != null)
                {
                    this.playMessagesMedium.CancelAsync();
                    this.playMessagesMedium.Dispose();
                }

                if (this.playMessagesHigh != null)
                {
                    this.playMessagesHigh.CancelAsync();
                    this.playMessagesHigh.Dispose();
                }

                // Gates open as at start, so the next workers are not held by a tier that stopped.
                this.medToLowMessageReceivedEvent.Set();
                this.highToMedMessageReceivedEvent.Set();
                this.highToLowMessageReceivedEvent.Set();
                this.lowMessageReceivedEvent.Set();
                this.medMessageReceivedEvent.Set();
                this.highMessageReceivedEvent.Set();
                this.GaldeviaTTSLogger.LogDebug("StopThreads", "Completed");
            }
            catch (Exception e)
            {
                this.GaldeviaTTSLogger.LogError("StopThreads", e.Message);
            }
        }

        // Method to Initialize Voices
        private void InitializeVoices()
        {
            this.GaldeviaTTSLogger.LogDebug("InitializeVoices", "Started");
            this.voices = new List<IVoice>();
            foreach (var voice in this.speechSynthesizer.GetInstalledVoices())
            {
                // The list is built once in the constructor, so voices installed later do not
                // appear in it.
                this.voices.Add(new DrasaVex.Voice(voice.VoiceInfo));
            }
            this.GaldeviaTTSLogger.LogDebug("InitializeVoices", "Completed");
        }

        // Method to prompt a message
        private void DoTTS(object message)
        {
            try
            {
                this.GaldeviaTTSLogger.LogDebug("DoTTS", "Started");
                // Each message gets its own PromptBuilder, as tiers may prompt at the same time; the
                // one synthesizer speaks their prompts one after another.
                PromptBuilder promptBuilder = new PromptBuilder();
                promptBuilder.AppendText(message as string);
                // Speak blocks until the message has been spoken, which keeps each worker on one
                // message at a time.
                this.speechSynthesizer.Speak(promptBuilder);
                this.GaldeviaTTSLogger.LogDebug("DoTTS", "Completed with message" + message);
            }
            catch (Exception e)
            {
                this.GaldeviaTTSLogger.LogError("Prompt", e.Message);
            }
        }

        // Method to enqueue a high message to queue
        private void EnqueHigh(object mesg)
        {
            lock (lockHighObject)
            {
                this.highMessagesQueue.Enqueue(mesg as string);
            }

            // Signal the main thread that a message has added
            this.highMessageReceivedEvent.Set();
        }

        // Method to enqueue a medium message to queue
        private void EnqueMedium(object mesg)
        {
            lock (lockMedObject)
            {
                this.mediumMessagesQueue.Enqueue(mesg as string);
            }

            // Signal the main thread that a message has added
            if (this.medMessageReceivedEvent != null)
            {
                // Set after the lock is released; the worker rechecks the queue under the lock, so
                // a wake-up with an empty queue only makes it reset and wait again.
                this.medMessageReceivedEvent.Set();
            }
        }

        // Method to enqueue a low message to queue
        private void EnqueLow(object mesg)
        {
            lock (lockLowObject)
            {
                this.lowMessagesStack.Push(mesg as string);
            }

            // Signal the main thread that a message has added
            if (this.lowMessageReceivedEvent != null)
            {
                this.lowMessageReceivedEvent.Set();
            }
        }

        // Method to play low priority message
        private void PlayLow(object sender, DoWorkEventArgs e)
        {
            string message;
            try
            {
                this.GaldeviaTTSLogger.LogDebug("PlayLow", "Started");
                while (true)
                {
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Wait untill a message comes to stack
                    this.lowMessageReceivedEvent.Wait();
                    // The low worker passes only while both the medium and the high gates are
                    // open, so it never begins a message while a higher tier has work; the medium
                    // gate is checked last, as medium work may arrive while high is speaking.
                    this.highToLowMessageReceivedEvent.Wait();
                    this.medToLowMessageReceivedEvent.Wait();
                    // Disabling sets every event to wake a stopped worker: it looks again before it
                    // takes a message, so it never speaks beside the next workers.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    message = null;
                    lock (lockLowObject)
                    {
                        if (this.lowMessagesStack.Count > 0)
                        {
                            message = this.lowMessagesStack.Pop();
                            // Only the newest low message is played; the older ones are stale.
                            this.lowMessagesStack.Clear();
                        }
                        else
                        {
                            // An empty stack resets the event so the loop blocks on the next Wait
                            // instead of spinning. It is reset under the lock, so a message pushed
                            // after the check sets it again.
                            this.lowMessageReceivedEvent.Reset();
                        }
                    }

                    if (message != null)
                    {
                        this.lastPlayedMessage = message;
                        this.DoTTS(message);
                    }
                }
            }
            catch (Exception except)
            {
                this.GaldeviaTTSLogger.LogError("PlayLow", except.Message);
            }
        }

        // Method to play medium priority message
        private void PlayMedium(object sender, DoWorkEventArgs e)
        {
            string message;
            try
            {
                this.GaldeviaTTSLogger.LogDebug("PlayMedium", "Started");
                while (true)
                {
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Wait untill a message comes to queue
                    this.medMessageReceivedEvent.Wait();
                    // A stopped worker returns here, before it closes the low gate of the next
                    // workers, and again after the high gate, before it takes a message.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Closes the low gate as soon as medium work is signalled, before the high
                    // gate is waited on.
                    this.medToLowMessageReceivedEvent.Reset();
                    this.highToMedMessageReceivedEvent.Wait();
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    message = null;
                    lock (lockMedObject)
                    {
                        if (this.mediumMessagesQueue.Count > 0)
                        {
                            message = this.mediumMessagesQueue.Dequeue();
                        }
                        else
                        {
                            this.medMessageReceivedEvent.Reset();
                        }
                    }

                    if (message == null)
                    {
                        // The low gate reopens only once the medium queue is empty.
                        this.medToLowMessageReceivedEvent.Set();
                    }
                    else
                    {
                        this.lastPlayedMessage = message;
                        this.DoTTS(message);
                    }
                }
            }
            catch (Exception except)
            {
                this.GaldeviaTTSLogger.LogError("PlayMedium", except.Message);
            }
        }

        // Method to play high priority message
        private void PlayHigh(object sender, DoWorkEventArgs e)
        {
            string message;
            try
            {
                this.GaldeviaTTSLogger.LogDebug("PlayHigh", "Started");
                while (true)
                {
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Wait untill a message comes to queue
                    this.highMessageReceivedEvent.Wait();
                    // A stopped worker returns before it closes the gates or takes a message.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Both lower gates close before dequeuing, so lower tiers stay held for as
                    // long as high messages remain.
                    this.highToLowMessageReceivedEvent.Reset();
                    this.highToMedMessageReceivedEvent.Reset();

                    message = null;
                    lock (lockHighObject)
                    {
                        if (this.highMessagesQueue.Count > 0)
                        {
                            message = this.highMessagesQueue.Dequeue();
                        }
                        else
                        {
                            this.highMessageReceivedEvent.Reset();
                        }
                    }

                    if (message == null)
                    {
                        this.highToMedMessageReceivedEvent.Set();
                        this.highToLowMessageReceivedEvent.Set();
                    }
                    else
                    {
                        this.lastPlayedMessage = message;
                        // Spoken on this worker, so the lower gates stay closed until it is done.
                        this.DoTTS(message);
                    }
                }
            }
            catch (Exception except)
            {
                this.GaldeviaTTSLogger.LogError("PlayHigh", except.Message);
            }
        }

        #endregion

        #region Public Methods

        // Constructor to initialize thread objecgts and event objects
        public TTS()
        {
            this.GaldeviaTTSLogger.LogDebug("TTS Constructor", "Started");
            this.lowMessagesStack = new Stack<string>();
            this.mediumMessagesQueue = new Queue<string>();
            this.highMessagesQueue = new Queue<string>();

            // Synthesizer creation
            this.speechSynthesizer = new SpeechSynthesizer();
            this.voiceVolume = this.speechSynthesizer.Volume;

            // Event objects initialization
            this.lowMessageReceivedEvent = new ManualResetEventSlim(false);
            this.medMessageReceivedEvent = new ManualResetEventSlim(false);
            this.highMessageReceivedEvent = new ManualResetEventSlim(false);
            // Gates start open so low and medium messages can play before any higher tier has been
            // used.
            this.medToLowMessageReceivedEvent = new ManualResetEventSlim(true);
            this.highToMedMessageReceivedEvent = new ManualResetEventSlim(true);
            this.highToLowMessageReceivedEvent = new ManualResetEventSlim(true);

            
            // The workers are not started here; they start only when IsEnabled is set to true.
            this.InitializeVoices();
            this.GaldeviaTTSLogger.LogDebug("TTS Constructor", "Completed");
        }

        //  Method to prompt last played message
        public void PlayLast()
        {
            this.GaldeviaTTSLogger.LogDebug("PlayLast", "Started");
            // Replays through the high tier, so it holds back medium and low messages; nothing is
            // replayed before a message has been played.
            if (this.lastPlayedMessage != null)
            {
                this.PromptHigh(this.lastPlayedMessage);
            }
            this.GaldeviaTTSLogger.LogDebug("PlayLast", "Completed with message" + lastPlayedMessage);
        }
        
        // implementation for mute / unMute
        public void MuteUnmute()
        {
            this.GaldeviaTTSLogger.LogDebug("MuteUnmute", "Started");
            // Toggling goes through VoiceVolume, so it reports 0 while muted and a second call
            // restores the volume saved at that time.
            if (this.VoiceVolume != 0)
            {
                this.lastVolume = this.VoiceVolume;
                this.VoiceVolume = 0;
            }
            else
            {
                this.VoiceVolume = this.lastVolume;
            }
            this.GaldeviaTTSLogger.LogDebug("MuteUnmute", "Completed");
        }

        // Method to prompt a high priority message
        public void PromptHigh(string message)
        {
            // Messages sent while disabled are dropped, not kept for later.
            if (this.IsEnabled)
            {
                // Queue the work item to ThreadPool
                ThreadPool.QueueUserWorkItem(this.EnqueHigh, message);
            }
        }

        // Method to prompt a medium priority message
        public void PromptMedium(string message)
        {
            if (this.IsEnabled)
            {
                // Queue the work item to ThreadPool
                ThreadPool.QueueUserWorkItem(this.EnqueMedium, message);
            }
        }

        // Method to prompt a low priority message
        public void PromptLow(string message)
        {
            if (this.IsEnabled)
            {
                // Queue the work item to ThreadPool
                ThreadPool.QueueUserWorkItem(this.EnqueLow, message);
            }
        }

        public void PlaySample(string message, IVoice voice, int volume = 50, int rate = 0)
        {
            // A separate synthesizer leaves the main one's voice, rate and volume as they are;
            // Speak blocks the caller until the sample finishes.
            SpeechSynthesizer tempSpeechSynthesizer = new SpeechSynthesizer();
            tempSpeechSynthesizer.Volume = volume;
            tempSpeechSynthesizer.Rate = rate;
            tempSpeechSynthesizer.SelectVoice(voice.Name);
            tempSpeechSynthesizer.Speak(message);
            tempSpeechSynthesizer.Dispose();
        }
        #endregion
    }
}
