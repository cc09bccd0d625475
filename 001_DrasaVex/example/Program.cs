/*
 * Runs the speech engine through its ITTS interface in a fixed order. It enables the engine,
 * speaks three prompts of different priority, replays the last one and mutes around one prompt,
 * then picks a voice and plays a sample. Each Thread.Sleep gives the speech before it time to play
 * before the next step.
 */
namespace DrasaVex.Example
{
    using System;
    using System.Threading;

    /// <summary>
    /// Creates the speech engine, switches it on, speaks at each priority, replays, mutes and unmutes,
    /// and previews a voice.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ITTS tts = new TTS();
            Console.WriteLine("Voices: " + tts.Voices.Count);
            tts.IsEnabled = true;

            Console.WriteLine("Speaking at high, medium and low priority");
            tts.PromptHigh("High priority: incoming call.");
            Thread.Sleep(200);
            tts.PromptMedium("Medium priority: call answered.");
            tts.PromptLow("Low priority: settings saved.");
            Thread.Sleep(8000);

            Console.WriteLine("Replaying the last message");
            tts.PlayLast();
            Thread.Sleep(3000);

            Console.WriteLine("Muted: this message is silent");
            // MuteUnmute toggles, so the second call below undoes this one and sound comes back.
            tts.MuteUnmute();
            tts.PromptHigh("This message is muted.");
            Thread.Sleep(3000);
            tts.MuteUnmute();
            Console.WriteLine("Unmuted, volume " + tts.VoiceVolume);
            tts.PromptHigh("Sound is back.");
            Thread.Sleep(3000);

            if (tts.Voices.Count > 0)
            {
                // Find returns null when no voice has the culture "en-US", and ?? then falls back
                // to the first voice. The Count check above keeps Voices[0] from throwing on an
                // empty list.
                IVoice voice = tts.Voices.Find(v => v.Culture == "en-US") ?? tts.Voices[0];
                Console.WriteLine("Voice sample: " + voice.Name + "-" + voice.Culture + "-" + voice.Gender);
                tts.PlaySample("This is a voice sample.", voice, 80, 2);
            }

            tts.IsEnabled = false;
        }
    }
}
