// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Text, Image, RawImage): data holders, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;

        /// <summary>An estimate without a font: a wide (CJK) character is fontSize wide, any other half of it.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float width = 0;
                foreach (char c in m_Text)
                    width += c >= 0x2E80 ? fontSize : fontSize * 0.5f;
                return width;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = System.Math.Clamp(value, 0f, 1f); } }

        public virtual void SetNativeSize()
        {
            if (sprite == null) return;
            GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
