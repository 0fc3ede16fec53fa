using UnityEngine;

/// <summary>
/// Transform の座標・スケール・回転を一部の成分だけ書き換える拡張と、階層の奥まで名前で探す FindDeep
/// </summary>
public static class TransformExtensions
{
	#region FindDeep

	/// <summary>
	/// 子孫の中から path ("A/B/C" も可) に一致するものを深さ優先で探す
	/// includeInactive が false なら非アクティブなオブジェクトとその下は探さない
	/// </summary>
	public static GameObject FindDeep(this Transform self, string path, bool includeInactive = false)
	{
		string[] names = path.Split('/');
		Transform found = FindDeep(self, names, includeInactive);
		return found != null ? found.gameObject : null;
	}

	public static GameObject FindDeep(this GameObject self, string path, bool includeInactive = false)
	{
		return self.transform.FindDeep(path, includeInactive);
	}

	private static Transform FindDeep(Transform parent, string[] names, bool includeInactive)
	{
		for (int i = 0, max = parent.childCount; i < max; i++)
		{
			Transform child = parent.GetChild(i);
			if (!includeInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			Transform match = Follow(child, names, includeInactive);
			if (match != null)
			{
				return match;
			}
			match = FindDeep(child, names, includeInactive);
			if (match != null)
			{
				return match;
			}
		}
		return null;
	}

	// start の名前が names[0] で、その子を names[1], names[2]... とたどれれば最後の Transform を返す
	private static Transform Follow(Transform start, string[] names, bool includeInactive)
	{
		if (start.name != names[0])
		{
			return null;
		}
		Transform current = start;
		for (int n = 1; n < names.Length; n++)
		{
			Transform next = null;
			for (int i = 0, max = current.childCount; i < max; i++)
			{
				Transform child = current.GetChild(i);
				if (child.name == names[n] && (includeInactive || child.gameObject.activeSelf))
				{
					next = child;
					break;
				}
			}
			if (next == null)
			{
				return null;
			}
			current = next;
		}
		return current;
	}

	#endregion

	#region Position

	public static void SetPosition(this Transform self, Vector3 position)
	{
		self.position = position;
	}

	public static void AddPositionX(this Transform self, float x)
	{
		Vector3 p = self.position;
		p.x += x;
		self.position = p;
	}

	public static void AddPositionY(this Transform self, float y)
	{
		Vector3 p = self.position;
		p.y += y;
		self.position = p;
	}

	public static void SetLocalPosition(this Transform self, Vector3 position)
	{
		self.localPosition = position;
	}

	/// <summary>x, y だけを変え z はそのまま</summary>
	public static void SetLocalPosition(this Transform self, Vector2 position)
	{
		self.localPosition = new Vector3(position.x, position.y, self.localPosition.z);
	}

	/// <summary>x, y だけを変え z はそのまま</summary>
	public static void SetLocalPosition(this Transform self, float x, float y)
	{
		self.localPosition = new Vector3(x, y, self.localPosition.z);
	}

	public static void SetLocalPosition(this Transform self, float x, float y, float z)
	{
		self.localPosition = new Vector3(x, y, z);
	}

	public static void SetLocalPosition(this Transform self, double x, double y, double z)
	{
		self.SetLocalPosition((float)x, (float)y, (float)z);
	}

	public static void SetLocalPositionX(this Transform self, float x)
	{
		Vector3 p = self.localPosition;
		p.x = x;
		self.localPosition = p;
	}

	public static void SetLocalPositionY(this Transform self, float y)
	{
		Vector3 p = self.localPosition;
		p.y = y;
		self.localPosition = p;
	}

	public static void SetLocalPositionZ(this Transform self, float z)
	{
		Vector3 p = self.localPosition;
		p.z = z;
		self.localPosition = p;
	}

	public static void AddLocalPosition(this Transform self, Vector3 position)
	{
		self.localPosition += position;
	}

	public static void AddLocalPositionX(this Transform self, float x)
	{
		Vector3 p = self.localPosition;
		p.x += x;
		self.localPosition = p;
	}

	public static void AddLocalPositionY(this Transform self, float y)
	{
		Vector3 p = self.localPosition;
		p.y += y;
		self.localPosition = p;
	}

	#endregion

	#region Scale

	/// <summary>x, y, z を同じ値にする</summary>
	public static void SetLocalScale(this Transform self, float scale)
	{
		self.localScale = new Vector3(scale, scale, scale);
	}

	public static void SetLocalScale(this Transform self, Vector3 scale)
	{
		self.localScale = scale;
	}

	public static void SetLocalScaleX(this Transform self, float x)
	{
		Vector3 s = self.localScale;
		s.x = x;
		self.localScale = s;
	}

	public static void SetLocalScaleY(this Transform self, float y)
	{
		Vector3 s = self.localScale;
		s.y = y;
		self.localScale = s;
	}

	#endregion

	#region Rotation

	public static void SetLocalEulerAnglesY(this Transform self, float y)
	{
		Vector3 e = self.localEulerAngles;
		e.y = y;
		self.localEulerAngles = e;
	}

	public static void SetLocalEulerAnglesZ(this Transform self, float z)
	{
		Vector3 e = self.localEulerAngles;
		e.z = z;
		self.localEulerAngles = e;
	}

	public static void AddLocalEulerAnglesY(this Transform self, float y)
	{
		Vector3 e = self.localEulerAngles;
		e.y += y;
		self.localEulerAngles = e;
	}

	#endregion
}
