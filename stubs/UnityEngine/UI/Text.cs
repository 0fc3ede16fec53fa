// Stand-in for UnityEngine.UI.Text: a label's string, font size and alignment.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		private string m_Text = string.Empty;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}
}
