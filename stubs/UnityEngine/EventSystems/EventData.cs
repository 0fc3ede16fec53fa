// Stand-in for the UnityEngine.EventSystems event data (BaseEventData, PointerEventData, AxisEventData) and RaycastResult.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		// Screen position of the pointer, in pixels.
		public Vector2 position { get; set; }

		// Movement of the pointer since the last event, in pixels.
		public Vector2 delta { get; set; }
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		// The UI object the ray hit.
		public GameObject gameObject;
	}
}
