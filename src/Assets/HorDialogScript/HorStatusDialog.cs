/*
 * Fills a two-column status view, one column for the player's monsters and one for the opponent's,
 * from string arrays and a shared maximum damage value. Initialize caches the content rects, so it
 * must run before SetInfo. Each side keeps a pool of row objects that later calls reuse, and the
 * dialog opens only after both columns are filled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JALNEDOR;

public class HorStatusDialog : DialogScale {
	[SerializeField]
	private Text userName;
	[SerializeField]
	private Text enemyName;
	[SerializeField]
	private GameObject userContent;
	[SerializeField]
	private GameObject userPrefab;
	[SerializeField]
	private GameObject enemyContent;
	[SerializeField]
	private GameObject enemyPrefab;
	List<QuestStatusMonster> userQsm = new List<QuestStatusMonster>();
	List<QuestStatusMonster> enemyQsm = new List<QuestStatusMonster>();
	private RectTransform userContentRect;
	private RectTransform enemyContentRect;
	public override void Initialize () {
		base.Initialize ();
		userContentRect = userContent.GetComponent<RectTransform>();
		enemyContentRect = enemyContent.GetComponent<RectTransform>();
	}
	public void SetInfo(string[] _userMonsterArray,string[] _enemyMonsterArray,string _enemyName, int _maxDamage) {
		if (initialize) {
			OnEnable();
		}
		userName.text = CityDataManager.User.name;
		enemyName.text = _enemyName;
		// Rows are reused by index, and a new prefab instance is made only when the pool is
		// shorter than the input. For example, with 5 pooled rows and 3 names, rows 0–2 are
		// refilled and the next loop hides rows 3–4.
		for (int i = 0, cnt = _userMonsterArray.Length; i < cnt; i++) {
			if(userQsm.Count <= i) {
				GameObject go = Instantiate(userPrefab);
				// Passing false keeps the prefab's local layout under the new parent instead of
				// its world position.
				go.transform.SetParent(userContent.transform, false);
				userQsm.Add(go.GetComponent<QuestStatusMonster>());
			}
			userQsm[i].gameObject.SetActive(true);
			userQsm[i].SetInfo(_userMonsterArray[i], _maxDamage);
		}
		for (int i = _userMonsterArray.Length, cnt = userQsm.Count; i < cnt; i++) {
			userQsm[i].gameObject.SetActive(false);
		}
		for (int i = 0, cnt = _enemyMonsterArray.Length; i < cnt; i++) {
			if(enemyQsm.Count <= i) {
				GameObject go = Instantiate(enemyPrefab);
				go.transform.SetParent(enemyContent.transform, false);
				enemyQsm.Add(go.GetComponent<QuestStatusMonster>());
			}
			enemyQsm[i].gameObject.SetActive(true);
			enemyQsm[i].SetInfo(_enemyMonsterArray[i], _maxDamage);
		}
		for (int i = _enemyMonsterArray.Length, cnt = enemyQsm.Count; i < cnt; i++) {
			enemyQsm[i].gameObject.SetActive(false);
		}
		// Both columns return to the same starting offset on every call, wherever they were left.
		userContentRect.anchoredPosition = new Vector2(0, -100);
		enemyContentRect.anchoredPosition = new Vector2(0, -100);
		Open ();
	}
}
