using System;

namespace AudioSynthesis.Bank.Components.Effects
{
    /// <summary>
    /// Provides a model for an audio delay effect.
    /// </summary>
    public class Delay : IAudioEffect
    {
        /// <summary>
        /// buffer2 is allocated only by the stereo constructor, so it stays null after the mono
        /// one.
        /// </summary>
        float[] buffer1;
        float[] buffer2;
        int position1;
        int position2;

        /// <summary>
        /// Creates a new delay instance.
        /// </summary>
        /// <param name="sampleRate">The sample rate of the audio signal.</param>
        /// <param name="delay">Delay in seconds.</param>
        public Delay(int sampleRate, double delay)
        {
            // Length in samples is truncated. For example, 44100 Hz and 0.25 s gives 11025
            // samples.
            buffer1 = new float[(int)(sampleRate * delay)];
            position1 = 0;
        }

        /// <summary>
        /// Creates a new delay instance.
        /// </summary>
        /// <param name="sampleRate">The sample rate of the audio signal.</param>
        /// <param name="delay1">Delay in seconds of the left channel.</param>
        /// <param name="delay2">Delay in seconds of the right channel.</param>
        public Delay(int sampleRate, double delay1, double delay2)
        {
            buffer1 = new float[(int)(sampleRate * delay1)];
            position1 = 0;

            buffer2 = new float[(int)(sampleRate * delay2)];
            position2 = 0;
        }

        /// <summary>
        /// Delays a mono signal.
        /// </summary>
        /// <param name="source">Input signal and output buffer.</param>
        public void ApplyEffect(float[] source)
        {
            int sourcePosition = 0;
            // This is the last index of the ring buffer. position1 persists across calls, so the
            // delay carries over from one block to the next.
            int bufferCount = this.buffer1.Length - 1;
            while (sourcePosition < source.Length)
            {
                if (source.Length - sourcePosition > bufferCount - this.position1)
                {
                    while (this.position1 < bufferCount)
                    {
                        this.buffer1[position1++] = source[sourcePosition];
                        // The read happens after the increment, so each output is the slot written
                        // one buffer length earlier. With 4 slots, the input at sample 10 comes
                        // out at sample 14.
                        source[sourcePosition++] = this.buffer1[position1];
                    }

                    // Stores the sample at the last index, then wraps to 0, whose stored value
                    // becomes this output.
                    this.buffer1[position1] = source[sourcePosition];
                    this.position1 = 0;
                    source[sourcePosition++] = this.buffer1[position1];
                }
                else
                {
                    // This branch handles a tail shorter than the buffer and leaves position1
                    // where the next call continues.
                    while (sourcePosition < source.Length)
                    {
                        this.buffer1[position1++] = source[sourcePosition];
                        source[sourcePosition++] = this.buffer1[position1];
                    }
                }
            }
        }

        /// <summary>
        /// Delays a stereo signal.
        /// </summary>
        /// <param name="source1">Left input signal and output buffer.</param>
        /// <param name="source2">Right input signal and output buffer.</param>
        public void ApplyEffect(float[] source1, float[] source2)
        {
            int sourcePosition = 0;
            int bufferCount = this.buffer1.Length - 1;
            while (sourcePosition < source1.Length)
            {
                if (source1.Length - sourcePosition > bufferCount - this.position1)
                {
                    while (this.position1 < bufferCount)
                    {
                        this.buffer1[position1++] = source1[sourcePosition];
                        source1[sourcePosition++] = this.buffer1[position1];
                    }

                    this.buffer1[position1] = source1[sourcePosition];
                    this.position1 = 0;
                    source1[sourcePosition++] = this.buffer1[position1];
                }
                else
                {
                    while (sourcePosition < source1.Length)
                    {
                        this.buffer1[position1++] = source1[sourcePosition];
                        source1[sourcePosition++] = this.buffer1[position1];
                    }
                }
            }

            sourcePosition = 0;
            // The right channel uses its own buffer length and position, so the two channels can
            // have different delays.
            bufferCount = this.buffer2.Length - 1;
            while (sourcePosition < source2.Length)
            {
                if (source2.Length - sourcePosition > bufferCount - this.position2)
                {
                    while (this.position2 < bufferCount)
                    {
                        this.buffer2[position2++] = source2[sourcePosition];
                        source2[sourcePosition++] = this.buffer2[position2];
                    }

                    this.buffer2[position2] = source2[sourcePosition];
                    this.position2 = 0;
                    source2[sourcePosition++] = this.buffer2[position2];
                }
                else
                {
                    while (sourcePosition < source2.Length)
                    {
                        this.buffer2[position2++] = source2[sourcePosition];
                        source2[sourcePosition++] = this.buffer2[position2];
                    }
                }
            }
        }

        /// <summary>
        /// Reset the delay effect.
        /// </summary>
        public void Reset()
        {
            // Clearing keeps earlier audio from coming out after a reset.
            this.position1 = 0;
            this.position2 = 0;

            Array.Clear(this.buffer1, 0, buffer1.Length);
            // Mono instances have no buffer2.
            if (this.buffer2 != null)
                Array.Clear(this.buffer2, 0, buffer2.Length);
        }
    }
}
