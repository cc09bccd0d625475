/*
 * Declares a speech contract with high, medium and low prompts, replay of the last message, a mute
 * toggle, and voice, volume and rate settings.
 */
using System.Collections.Generic;

namespace DrasaVex
{
    public interface ITTS
    {
        bool IsEnabled { get; set; }        
        int VoiceSpeed { get; set; }
        int VoiceVolume { get; set; }

        List<IVoice> Voices { get; }

        IVoice CurrentVoice { get; set; }

        DesktopIntegration.Adapter.ILogger GaldeviaTTSLogger { get; }

        void PromptHigh(string message);
        void PromptMedium(string message);
        void PromptLow(string message);

        void PlayLast();
        void MuteUnmute();
        /// <summary>
        /// Speaks once with the given voice, volume and rate, leaving the current settings
        /// unchanged.
        /// </summary>
        void PlaySample(string message, IVoice voice, int volume, int rate);
    }
}
