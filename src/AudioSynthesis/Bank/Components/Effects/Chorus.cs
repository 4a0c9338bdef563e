namespace AudioSynthesis.Bank.Components.Effects
{
    /// <summary>
    /// Provides a model for an audio chorus effect.
    /// </summary>
    public class Chorus : Flanger
    {
        /// <summary>
        /// Adds nothing to Flanger; the delay range is passed through unchanged.
        /// </summary>
        public Chorus(int sampleRate, double minDelay, double maxDelay)
            : base(sampleRate, minDelay, maxDelay) { }
    }
}
