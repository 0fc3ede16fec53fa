// Stand-in for UnityEngine.Canvas: the root that UI Graphics draw and raycast under (nothing is drawn here).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}
