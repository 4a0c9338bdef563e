// Stands in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState), TextAsset, FontStyle, TextAnchor and SleepTimeout.
using System.Text;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class GUI
    {
        /// <summary>Nothing is drawn (no screen).</summary>
        public static void Label(Rect position, string text) { }

        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

        /// <summary>A text asset holding a file's bytes as read (for Resources loads).</summary>
        internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

        public byte[] bytes => data;

        /// <summary>The bytes as UTF-8, without a leading byte-order mark.</summary>
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString() => text;
    }
}
