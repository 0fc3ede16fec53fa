// Stand-in for UnityEngine.UI.InputField: the typed text; every change calls onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField]
		private string m_Text = string.Empty;

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				string input = value ?? string.Empty;
				if (m_Text == input) return;
				m_Text = input;
				onValueChanged.Invoke(m_Text);
			}
		}
	}
}
