// Stand-in for UnityEngine.UI.RawImage: a texture drawn in the UI; the game only changes its colour (Graphic.color).
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
	}
}
