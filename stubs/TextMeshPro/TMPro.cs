// Stand-in for TextMesh Pro's TMPro text components (engine not available here).
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		const float GlyphWidth = 10f;
		[UnityEngine.SerializeField] string m_text = "";
		public string text { get => m_text; set => m_text = value; }
		public float preferredWidth => (m_text ?? "").Length * GlyphWidth;
	}
	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }
}
