using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 使い終わった (非アクティブになった) オブジェクトを使い回すプール
/// </summary>
public class ObjectPool
{
	private static ObjectPool _instance;

	public static ObjectPool instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ObjectPool();
			}
			return _instance;
		}
	}

	private readonly Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>
	/// prefab の複製のうち非アクティブなものをアクティブにして返す。無ければ新しく作る
	/// </summary>
	public GameObject GetGameObject(GameObject prefab)
	{
		List<GameObject> list;
		if (!pool.TryGetValue(prefab, out list))
		{
			list = new List<GameObject>();
			pool.Add(prefab, list);
		}
		list.RemoveAll(go => go == null);
		for (int i = 0, max = list.Count; i < max; i++)
		{
			if (!list[i].activeSelf)
			{
				list[i].SetActive(true);
				return list[i];
			}
		}
		GameObject created = Object.Instantiate<GameObject>(prefab);
		created.SetActive(true);
		list.Add(created);
		return created;
	}

	/// <summary>
	/// 破棄されたオブジェクト (シーン切り替えなど) をプールから外す
	/// </summary>
	public void Refresh()
	{
		List<GameObject> prefabs = new List<GameObject>(pool.Keys);
		for (int i = 0, max = prefabs.Count; i < max; i++)
		{
			List<GameObject> list = pool[prefabs[i]];
			list.RemoveAll(go => go == null);
			if (list.Count == 0 || prefabs[i] == null)
			{
				pool.Remove(prefabs[i]);
			}
		}
	}
}
