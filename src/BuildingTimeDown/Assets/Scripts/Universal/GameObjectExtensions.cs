using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// GameObject の複製と破棄
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// 複製して T コンポーネントを返す
		/// parent を省略すると元と同じ親の下に置く。ローカルの位置・スケールは元のまま
		/// </summary>
		public static T Clone<T>(this GameObject self, Transform parent = null) where T : Component
		{
			if (parent == null)
			{
				parent = self.transform.parent;
			}
			GameObject clone = Object.Instantiate<GameObject>(self, parent, false);
			return clone.GetComponent<T>();
		}

		public static void Destroy(this GameObject self)
		{
			Object.Destroy(self);
		}
	}
}
