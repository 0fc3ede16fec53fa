// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, the selected object, and the UI raycast
// (every active raycast-target Graphic on a Canvas whose rectangle holds the screen point, topmost first).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<GameObject> hits = new List<GameObject>();
			foreach (Graphic graphic in Object.FindObjectsOfType<Graphic>())
			{
				if (!graphic.isActiveAndEnabled || !graphic.raycastTarget) continue;
				if (graphic.GetComponentInParent<Canvas>() == null) continue;
				RectTransform rect = graphic.rectTransform;
				Vector2 local;
				if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, null, out local)) continue;
				Vector2 size = rect.sizeDelta;
				float left = -rect.pivot.x * size.x, bottom = -rect.pivot.y * size.y;
				if (local.x < left || local.x > left + size.x || local.y < bottom || local.y > bottom + size.y) continue;
				hits.Add(graphic.gameObject);
			}
			// Later in the hierarchy is drawn over earlier: the topmost hit comes first.
			hits.Sort((a, b) => string.CompareOrdinal(HierarchyOrder(b.transform), HierarchyOrder(a.transform)));
			foreach (GameObject hit in hits) raycastResults.Add(new RaycastResult { gameObject = hit });
		}

		// Position of a transform in a depth-first walk of the scene, as a comparable path of sibling indexes.
		private static string HierarchyOrder(Transform t)
		{
			string path = string.Empty;
			for (; t != null; t = t.parent) path = t.GetSiblingIndex().ToString("D6") + "/" + path;
			return path;
		}

		private void OnEnable()
		{
			systems.Remove(this);
			systems.Add(this);
		}

		private void OnDisable()
		{
			systems.Remove(this);
		}
	}
}
