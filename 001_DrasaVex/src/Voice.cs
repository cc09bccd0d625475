namespace DrasaVex
{
    using System.Speech.Synthesis;

    /// <summary>
    /// IVoice taken from the synthesizer's description of an installed voice.
    /// </summary>
    public class Voice : IVoice
    {
        // Constructor to copy the voice details
        public Voice(VoiceInfo voiceInfo)
        {
            this.Name = voiceInfo.Name;
            this.Id = voiceInfo.Id;
            this.Culture = voiceInfo.Culture.Name;
            this.Gender = voiceInfo.Gender.ToString();
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public string Culture { get; private set; }

        public string Gender { get; private set; }
    }
}
