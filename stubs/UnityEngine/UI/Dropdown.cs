// Stand-in for UnityEngine.UI.Dropdown: a list of options and the chosen index; every change of value calls onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			private string m_Text;

			public string text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();

		[SerializeField]
		private int m_Value;

		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		public int value
		{
			get { return m_Value; }
			set
			{
				// No options: this stub takes any value, Unity ignores it.
				int chosen = m_Options.Count > 0 ? Mathf.Clamp(value, 0, m_Options.Count - 1) : value;
				if (m_Value == chosen) return;
				m_Value = chosen;
				onValueChanged.Invoke(m_Value);
			}
		}
	}
}
