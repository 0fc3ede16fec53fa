// Stand-in for UnityEngine.UI.Toggle: an on/off switch; a click flips it and every change of isOn calls onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField]
		private bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// eventData is ignored; Unity flips only on the left button.
			if (!IsInteractable()) return;
			isOn = !isOn;
		}
	}
}
