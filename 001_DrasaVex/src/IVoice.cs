namespace DrasaVex
{
    /// <summary>
    /// An installed voice as the settings page lists and stores it.
    /// </summary>
    public interface IVoice
    {
        // Name the synthesizer selects the voice by
        string Name { get; }

        // Identifier kept in the settings to restore the voice
        string Id { get; }

        // Culture name, e.g. "en-US"
        string Culture { get; }

        // Male, Female, Neutral or NotSet
        string Gender { get; }
    }
}
