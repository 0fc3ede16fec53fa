// Stand-in for UnityEngine.UI.Selectable: the base of the controls (with the Image that shows them), which take input only while interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField]
		private bool m_Interactable = true;

		[SerializeField]
		private Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		// The Image that shows the control; unset, the Image on the same object (as the editor fills it in).
		public Image image
		{
			get { return m_TargetGraphic != null ? m_TargetGraphic as Image : GetComponent<Image>(); }
			set { m_TargetGraphic = value; }
		}

		// Whether a pointer event reaches this control now.
		protected bool IsInteractable()
		{
			// This stub ignores CanvasGroups, which Unity also checks here.
			return m_Interactable && isActiveAndEnabled;
		}

		// Makes this control the event system's selected object.
		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
