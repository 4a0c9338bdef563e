// Stand-in for UnityEngine.Video.VideoPlayer: no picture; it keeps its state and raises its events as game time passes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    /// <summary>
    /// Unlike Unity, preparing here always takes exactly one frame, since no file is ever decoded.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event FrameReadyEventHandler frameReady;

        /// <summary>Length of a url that is not a readable MP4 file (a remote one, say): 30 s at 25 frames a second.</summary>
        const float DefaultFrameRate = 25;
        const double DefaultLength = 30;

        string m_Url;
        double m_Time;
        bool m_Preparing;
        long m_LastFrame = -1;

        public string url
        {
            get { return m_Url; }
            set { if (m_Url == value) return; Stop(); m_Url = value; }
        }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public ulong frameCount { get; private set; }
        public float frameRate { get; private set; }
        public Texture texture { get; private set; }
        public long frame { get { return (long)(m_Time * frameRate); } }

        /// <summary>Seconds; a seek is kept within the video.</summary>
        public double time
        {
            get { return m_Time; }
            set { m_Time = Math.Max(0, isPrepared ? Math.Min(value, Length) : value); }
        }

        double Length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }

        /// <summary>Preparing takes one frame; then prepareCompleted is raised.</summary>
        public void Prepare() { if (!isPrepared) m_Preparing = true; }

        public void Play()
        {
            Prepare();
            if (isPrepared && m_Time >= Length) m_Time = 0;
            isPlaying = true;
        }

        public void Pause() { isPlaying = false; }

        /// <summary>As Unity: stops, rewinds and drops the prepared state, so the next Play prepares again.</summary>
        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            m_Preparing = false;
            m_Time = 0;
            m_LastFrame = -1;
            texture = null;
        }

        void Update()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                double length = Mp4Length(m_Url);
                // The frame rate is always 25 here, whatever the file holds, unlike Unity, which
                // reports the clip's own rate; only the duration is read from the MP4 header, so a
                // 12 s file gives frameCount 300.
                frameRate = DefaultFrameRate;
                frameCount = (ulong)Math.Round((length > 0 ? length : DefaultLength) * frameRate);
                // The texture is a blank 1280×720 RenderTexture for every url, unlike Unity, whose
                // texture takes the clip's size and holds its frames.
                texture = new RenderTexture(1280, 720, 0);
                isPrepared = true;
                if (prepareCompleted != null) prepareCompleted(this);
                return;
            }
            if (!isPlaying || !isPrepared) return;
            m_Time = Math.Min(m_Time + Time.deltaTime, Length);
            if (sendFrameReadyEvents && frame != m_LastFrame)
            {
                m_LastFrame = frame;
                if (frameReady != null) frameReady(this, m_LastFrame);
            }
            if (m_Time >= Length)
            {
                if (isLooping) m_Time = 0;
                else isPlaying = false;
                if (loopPointReached != null) loopPointReached(this);
            }
        }

        /// <summary>The duration in an MP4 file's movie header (moov/mvhd), 0 when the url is no readable MP4 file.</summary>
        static double Mp4Length(string url)
        {
            try
            {
                string path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
                if (string.IsNullOrEmpty(path) || path.Contains("://") || !File.Exists(path)) return 0;
                using (var reader = new BinaryReader(File.OpenRead(path)))
                    return FindMovieHeader(reader, 0, reader.BaseStream.Length);
            }
            catch (Exception) { return 0; }
        }

        static double FindMovieHeader(BinaryReader r, long pos, long end)
        {
            while (pos + 8 <= end)
            {
                r.BaseStream.Position = pos;
                long size = ReadUInt(r, 4), header = 8;
                string type = Encoding.ASCII.GetString(r.ReadBytes(4));
                if (size == 1) { size = ReadUInt(r, 8); header = 16; }
                else if (size == 0) size = end - pos;
                if (size < header) return 0;
                if (type == "moov") return FindMovieHeader(r, pos + header, pos + size);
                if (type == "mvhd")
                {
                    int version = r.ReadByte();
                    r.ReadBytes(3 + (version == 1 ? 16 : 8));
                    long timescale = ReadUInt(r, 4), duration = ReadUInt(r, version == 1 ? 8 : 4);
                    return timescale > 0 ? duration / (double)timescale : 0;
                }
                pos += size;
            }
            return 0;
        }

        static long ReadUInt(BinaryReader r, int bytes)
        {
            long value = 0;
            foreach (byte b in r.ReadBytes(bytes)) value = (value << 8) | b;
            return value;
        }
    }
}
