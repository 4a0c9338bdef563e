namespace AudioSynthesis.Bank.Components.Effects
{
    /// <summary>
    /// An effect applied to a block of samples.
    /// </summary>
    public interface IAudioEffect
    {
        void ApplyEffect(float[] source);
        void ApplyEffect(float[] source1, float[] source2);
        void Reset();
    }
}
