// The battle scenes (Quest, Extra, Survival, Hor, Pvp: the mode's manager, its battle manager with the field, the
// camera, the monster icons, the banners and dialogs) and the prefabs the battle loads by Resources.Load: a monster's
// body and effects per unit base of the master data, the skill colliders, the skill effect, the HP gauge and the
// damage numbers.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using uTools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	/// <summary>A banner (clear, game over, time up): its clip's last event calls the battle manager (Clear, GameOver, OpenResult).</summary>
	public class BattleBanner : MonoBehaviour
	{
		public UnityEvent onFinish = new UnityEvent();

		public void Finish() { onFinish.Invoke(); }
	}

	public static partial class GameHost
	{
		private static GameObject battleMonster;
		private static GameObject[] battleSkillColliders;
		private static GameObject battleSmoke;

		static partial void AddBattle()
		{
			AddBattlePrefabs();
			foreach (KeyValuePair<int, int> unitBase in UnitBases()) AddMonsterPrefabs(unitBase.Key, unitBase.Value);
			// The bosses' own bodies (Monster37 and Monster38 load them by number).
			AddMonsterPrefabs(115, 37);
			AddMonsterPrefabs(116, 38);

			SceneContent(Scene.Quest, () => BattleScene<QuestManager, BattleManagerQuest>(QuestBattle));
			// Survival fights on the quest battle: its survival deck against the opponent the ready dialog showed (SurvivalManager hands the quest on).
			SceneContent(Scene.Survival, () => BattleScene<SurvivalManager, BattleManagerQuest>(QuestBattle));
			SceneContent(Scene.Extra, () => BattleScene<ExtraManager, BattleManagerExtra>(b =>
			{
				Button(b.transform, "AutoButton", b.TouchAutoButton);
				Button(b.transform, "ControllButton", b.TouchControllButton);
				Banners(b, b.OpenResult, b.OpenResult, b.OpenResult);
				ExtraResultDialog erd = Get<ExtraResultDialog>(b, "erd");
				// Its buttons show once the result has counted up.
				Get<GameObject>(erd, "buttons").SetActive(false);
				Replace(erd, "monsterPrefab", Prefab<QuestResultMonsterIcon>(null, true));
				Set(erd, "getItemIcons", Children<Image>(erd.transform, "GetItemIcon", 3, null));
				StatusDialog(Get<QuestStatusDialog>(erd, "qsd"), "monsterPrefab");
			}));
			SceneContent(Scene.Hor, () => BattleScene<HorManager, BattleManagerHor>(b =>
			{
				Button(b.transform, "AutoButton", b.TouchAutoButton);
				Button(b.transform, "ControllButton", b.TouchControllButton);
				Banners(b, b.Clear, b.GameOver, b.GameOver);
				Set(b, "smis", Children<SupportMonsterIcon>(b.transform, "SupportMonsterIcon", 4, null));
				HorResultDialog hrd = Get<HorResultDialog>(b, "hrd");
				Set(hrd, "startDeck", HeldChildren<CityMonsterIcon>(hrd.transform, "StartDeck", 4));
				Set(hrd, "supportDeck", HeldChildren<CityMonsterIcon>(hrd.transform, "SupportDeck", 4));
				StatusDialog(Get<HorStatusDialog>(hrd, "hsd"), "userPrefab", "enemyPrefab");
			}));
			SceneContent(Scene.Pvp, () => BattleScene<PvpManager, BattleManagerPvp>(b =>
			{
				Button(b.transform, "AutoButton", b.TouchAutoButton);
				Button(b.transform, "ControllButton", b.TouchControllButton);
				Banners(b, b.Clear, b.GameOver, b.GameOver);
				PvpResultDialog srd = Get<PvpResultDialog>(b, "srd");
				Set(srd, "_resultDeckIcons", HeldChildren<CityMonsterIcon>(srd.transform, "ResultDeckIcon", 4));
				Set(srd, "_itemPrefab", IconPrefab<ObtainItemIcon>(typeof(uTweenScale)));
				PvpStatusRows(Get<PvpStatusDialog>(srd, "_pvpStatusDialog"));
			}));
		}

		/// <summary>The unit bases of the master data (id, scriptId), whose monsters the battle and the city show.</summary>
		private static IEnumerable<KeyValuePair<int, int>> UnitBases()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "GameServerData.json");
			if (!File.Exists(file)) yield break;
			JArray rows = JObject.Parse(File.ReadAllText(file))["master"]?["mstUnitBase"] as JArray;
			if (rows == null) yield break;
			foreach (JToken row in rows) yield return new KeyValuePair<int, int>((int)row["id"], (int?)row["scriptId"] ?? 0);
		}

		/// <summary>
		/// A unit base's monster: its body "Prefabs/Monster/Monster{id}" (the MonsterAnimation, and the Animator whose clips send
		/// the events its script counts: AttackAction per stab, SkillAction per step of its skill) and its effects
		/// "Prefabs/MonsterEffect/Monster{id}Attack|Attack2|Attack3|Skill|Skill2" (an effect over two nested parts).
		/// </summary>
		public static void AddMonsterPrefabs(int unitBaseId, int scriptId)
		{
			Engine.AddPrefab("Prefabs/Monster/Monster" + unitBaseId, go =>
			{
				go.AddComponent<MonsterAnimation>();
				MonsterClips(go, scriptId);
				go.AddComponent<Image>();
			});
			foreach (string effect in new[] { "Attack", "Attack2", "Attack3", "Skill", "Skill2" })
			{
				Engine.AddPrefab("Prefabs/MonsterEffect/Monster" + unitBaseId + effect, go =>
				{
					go.AddComponent<Image>();
					BattleChild(BattleChild(go.transform, "Effect").transform, "Effect").AddComponent<Image>();
				});
			}
		}

		/// <summary>How many steps (SkillAction events) a MonsterN script's skill animation has (the cases of its SkillAction).</summary>
		private static int SkillSteps(int scriptId)
		{
			switch (scriptId)
			{
				case 1:
				case 23: return 4;
				case 7:
				case 9:
				case 20:
				case 24:
				case 42:
				case 43: return 3;
				case 15:
				case 17:
				case 21:
				case 31:
				case 41:
				case 45: return 2;
				default: return 1;
			}
		}

		private static void AddBattlePrefabs()
		{
			// The monster's root: MonsterBase goes on it; the skill colliders find it as the parent of its BodyCollider. Its
			// Rigidbody2D holds the body and the skill colliders the script adds, so a monster's own skill never touches it.
			battleMonster = Engine.AddPrefab("Host/Battle/Monster", go =>
			{
				go.AddComponent<Rigidbody2D>();
				BoxCollider2D box = BattleChild(go.transform, "BodyCollider").AddComponent<BoxCollider2D>();
				box.size = new Vector2(60f, 60f);
				box.offset = new Vector2(0f, 30f);
			});
			// BattleManagerBase.skillColliders: trigger areas, one unit of skill range (80) wide, scaled by the monster's script.
			battleSkillColliders = new GameObject[8];
			battleSkillColliders[0] = SkillCollider<SkillColliderBase>("SkillCollider0", new Vector2(80f, 80f), new Vector2(40f, 0f));
			battleSkillColliders[1] = SkillCollider<SkillCollider2>("SkillCollider1", new Vector2(80f, 400f), new Vector2(40f, 160f));
			battleSkillColliders[2] = SkillCollider<SkillColliderBase>("SkillCollider2", new Vector2(80f, 80f), Vector2.zero);
			battleSkillColliders[3] = Engine.AddPrefab("Host/Battle/SkillCollider3", go =>
			{
				go.AddComponent<CircleCollider2D>().isTrigger = true;
				go.GetComponent<CircleCollider2D>().radius = 80f;
				go.AddComponent<SkillColliderBase>();
			});
			battleSkillColliders[4] = SkillCollider<SkillColliderBase>("SkillCollider4", new Vector2(160f, 80f), Vector2.zero);
			battleSkillColliders[5] = SkillCollider<SkillCollider2>("SkillCollider5", new Vector2(160f, 400f), new Vector2(0f, 160f));
			battleSkillColliders[6] = SkillCollider<SkillColliderBase>("SkillCollider6", new Vector2(80f, 160f), new Vector2(40f, 0f));
			battleSkillColliders[7] = Engine.AddPrefab("Host/Battle/SkillCollider7", go =>
			{
				PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
				polygon.isTrigger = true;
				polygon.points = new[] { new Vector2(0f, -60f), new Vector2(240f, -60f), new Vector2(240f, 60f), new Vector2(0f, 60f) };
				go.AddComponent<SkillColliderBase>();
			});
			// The bosses' attack areas: 1 ahead, 2 a column ahead, 3 the screen around, 4 a circle of radius 1 (scaled by range).
			SkillCollider<SkillColliderBossBase>("Prefabs/SkillCollider/Boss/type_1", new Vector2(80f, 80f), new Vector2(40f, 0f));
			SkillCollider<SkillColliderBoss2>("Prefabs/SkillCollider/Boss/type_2", new Vector2(80f, 400f), new Vector2(40f, 160f));
			SkillCollider<SkillColliderBossBase>("Prefabs/SkillCollider/Boss/type_3", new Vector2(80f, 80f), Vector2.zero);
			Engine.AddPrefab("Prefabs/SkillCollider/Boss/type_4", go =>
			{
				go.AddComponent<CircleCollider2D>().isTrigger = true;
				go.GetComponent<CircleCollider2D>().radius = 1f;
				go.AddComponent<SkillColliderBossBase>();
			});

			battleSmoke = Engine.AddPrefab("Host/Battle/Smoke", go => go.AddComponent<Image>());
			Engine.AddPrefab("Prefabs/SkillEffect/SkillEffect", go => go.AddComponent<Image>());
			Engine.AddPrefab("Prefabs/Battle/EnemyLife", go => Wire(go.AddComponent<EnemyLife>(), 0));
			Engine.AddPrefab("Prefabs/Battle/MonsterDamage", go => Wire(go.AddComponent<MonsterDamage>(), 0));
		}

		private static GameObject SkillCollider<T>(string path, Vector2 size, Vector2 offset) where T : Component
		{
			return Engine.AddPrefab(path.Contains("/") ? path : "Host/Battle/" + path, go =>
			{
				BoxCollider2D box = go.AddComponent<BoxCollider2D>();
				box.isTrigger = true;
				box.size = size;
				box.offset = offset;
				go.AddComponent<T>();
			});
		}

		/// <summary>
		/// A battle scene: the camera, the canvas with the battle manager TBattle (its field, icons, banners and dialogs
		/// as its scene holds them) and the mode's manager TManager, whose Start creates the battle.
		/// </summary>
		private static void BattleScene<TManager, TBattle>(Action<TBattle> setup) where TManager : MonoBehaviour where TBattle : BattleManagerBase
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraObject.transform.position = new Vector3(0f, 0f, -100f);
			Camera camera = cameraObject.AddComponent<Camera>();

			GameObject canvasObject = new GameObject("BattleCanvas");
			canvasObject.AddComponent<Canvas>();
			Transform canvas = canvasObject.transform;
			BattleChild(canvas, "TouchInvalid").AddComponent<TouchInvalid>().gameObject.AddComponent<Image>();

			TBattle bm = Create<TBattle>(canvas, b =>
			{
				Set(b, "monsterPrefab", battleMonster);
				Set(b, "fieldCamera", camera);
				Set(b, "smokePrefab", battleSmoke);
				b.skillColliders = battleSkillColliders;
				b.targetMarker.SetActive(false);
				// Set by taps and skills while the battle runs, empty in the scene.
				foreach (string target in new[] { "targetPlayer", "exdemptPlayer", "targetEnemy", "exdemptEnemy" }) Replace(b, target, null);
				// The field: taps on it move the controlled monster.
				GameObject field = Get<GameObject>(b, "fieldParent");
				Set(field.AddComponent<BattleField>(), "bm", b);
				Set(b, "qmis", Children<QuestMonsterIcon>(b.transform, "QuestMonsterIcon", 4, null));
				foreach (QuestMonsterIcon qmi in Get<QuestMonsterIcon[]>(b, "qmis"))
				{
					qmi.gameObject.AddComponent<Image>();
					qmi.gameObject.AddComponent<Button>().onClick.AddListener(qmi.TouchIcon);
				}
				PauseDialog pd = Get<PauseDialog>(b, "pd");
				Replace(pd, "bm", b);
				pd.gameObject.SetActive(false);
				Button(b.transform, "PauseButton", b.TouchPauseButton);
				setup(b);
				// The dialogs the scene holds (results, hints, and what a result opens: status, level up, rank up, item detail) stay closed until opened.
				foreach (DialogBase dialog in b.GetComponentsInChildren<DialogBase>(true)) dialog.gameObject.SetActive(false);
				// The item detail a result's reward icon opens shows the item on its own icons.
				foreach (ItemDetailDialog idd in b.GetComponentsInChildren<ItemDetailDialog>(true))
				{
					Wire(idd, 1);
					Fill(idd);
					// No item search in a battle.
					Replace(idd, "searchItemDialog", null);
				}
			});
			Create<TManager>(null, m => Replace(m, "bm", bm));
			Wired(canvas);
		}

		/// <summary>The quest battle: its buttons, banners, result dialog, boss gauge and the tutorial's parts.</summary>
		private static void QuestBattle(BattleManagerQuest b)
		{
			Button(b.transform, "AutoButton", b.TouchAutoButton);
			Button(b.transform, "ControllButton", b.TouchControllButton);
			Banners(b, b.Clear, b.GameOver, b.GameOver);
			QuestResultDialog qrd = Get<QuestResultDialog>(b, "qrd");
			Set(qrd, "stars", Objects(qrd.transform, "Star", 3));
			Replace(qrd, "monsterPrefab", Prefab<QuestResultMonsterIcon>(null, true));
			StatusDialog(Get<QuestStatusDialog>(qrd, "qsd"), "monsterPrefab");
			Set(qrd, "iconPrefab", IconPrefab<ObtainItemIcon>(typeof(uTweenScale)));
			// The level up it opens: the level, life and building level before and after, the new buildings' icons in InfoFrame/Content (its holder hides when none).
			LevelUpDialog lud = Get<LevelUpDialog>(qrd, "lud");
			Set(lud, "beforeValues", Children<Text>(lud.transform, "Before", 3, null));
			Set(lud, "afterValues", Children<Text>(lud.transform, "After", 3, null));
			Get<GameObject>(lud, "infoContent").transform.SetParent(BattleChild(BattleChild(lud.transform, "Info").transform, "InfoFrame").transform, false);
			Set(lud, "iconPrefab", Prefab<LevelUpIcon>());
			Set(b, "tutorialUIPrefab", Engine.AddPrefab("Host/Battle/TutorialUI", go =>
			{
				go.AddComponent<Image>();
				go.AddComponent<Button>();
				Wire(BattleChild(go.transform, "BossInfo").AddComponent<BossInfo>(), 0);
			}));
			Set(b, "tutorialResultPrefab", Engine.AddPrefab("Host/Battle/TutorialResult", go =>
			{
				go.AddComponent<Image>();
				go.AddComponent<Button>();
			}));
			// The quest tutorial (it switches itself off past its progress): its one part explains the auto battle when the
			// first skill gauge fills; a tap shows the whole text, the next goes on.
			TutorialManagerQuest tmq = Get<TutorialManagerQuest>(b, "tmq");
			Set(tmq, "tps", Children<TutorialParts>(tmq.transform, "TutorialParts", 1, p =>
			{
				Wire(p, 1);
				Set(p, "fase", TutorialPhases("オートバトルではモンスターが自動で戦うよ！\\nゲージがたまるとスキルを使うよ。", "In auto battle your monsters fight on their own!\\nA full gauge fires their skill."));
				p.gameObject.AddComponent<Image>();
				p.gameObject.AddComponent<Button>().onClick.AddListener(p.OnClick);
				p.gameObject.SetActive(false);
			}));
			// The boss's gauge shows when a hidden boss is released.
			Get<BossInfo>(b, "bi").gameObject.SetActive(false);
		}

		/// <summary>A tutorial part's phases (TutorialParts.TutorialFase, private to it), each a text in Japanese and English.</summary>
		private static Array TutorialPhases(params string[] texts)
		{
			Type phaseType = typeof(TutorialParts).GetNestedType("TutorialFase", System.Reflection.BindingFlags.NonPublic);
			Array phases = Array.CreateInstance(phaseType, texts.Length / 2);
			for (int i = 0; i < phases.Length; i++)
			{
				object phase = Activator.CreateInstance(phaseType);
				phaseType.GetField("animationIdx").SetValue(phase, 1);
				phaseType.GetField("texts").SetValue(phase, texts[2 * i]);
				phaseType.GetField("textsEn").SetValue(phase, texts[2 * i + 1]);
				phases.SetValue(phase, i);
			}
			return phases;
		}

		/// <summary>The clear, game over and time up banners (hidden until the battle ends) and the calls their animations end with.</summary>
		private static void Banners(BattleManagerBase b, UnityAction clear, UnityAction gameOver, UnityAction timeUp)
		{
			string[] names = { "clear", "gameOver", "timeUp" };
			UnityAction[] ends = { clear, gameOver, timeUp };
			for (int i = 0; i < names.Length; i++)
			{
				GameObject banner = Get<GameObject>(b, names[i]);
				banner.AddComponent<BattleBanner>().onFinish.AddListener(ends[i]);
				Animate(banner, ("Show", Clip(2f, "Finish")));
				banner.SetActive(false);
			}
		}

		/// <summary>Sets a field to a scene object or prefab, removing the child object that Create made for it.</summary>
		private static void Replace(Component owner, string field, object value)
		{
			object made = Get<object>(owner, field);
			GameObject madeObject = made is Component c ? c.gameObject : made as GameObject;
			if (madeObject != null && madeObject.transform.parent == owner.transform) UnityEngine.Object.DestroyImmediate(madeObject);
			Set(owner, field, value);
		}

		/// <summary>A result's status dialog: its rows (each a QuestStatusMonster with its monster icon, damage and meter) made from prefabs.</summary>
		private static void StatusDialog(Component dialog, params string[] prefabFields)
		{
			foreach (string field in prefabFields)
			{
				Replace(dialog, field, Engine.AddPrefab("Host/Battle/QuestStatusMonster/" + Guid.NewGuid().ToString("N"), go => Wire(go.AddComponent<QuestStatusMonster>(), 1)));
			}
		}

		private static T[] Children<T>(Transform parent, string name, int count, Action<T> setup) where T : Component
		{
			T[] children = new T[count];
			for (int i = 0; i < count; i++)
			{
				children[i] = BattleChild(parent, name + i).AddComponent<T>();
				if (children[i] is MonoBehaviour) Wire(children[i], 0);
				if (setup != null) setup(children[i]);
			}
			return children;
		}

		/// <summary>Monster icons each in a holder of its own (CityMonsterIcon.SetActive shows or hides its parent).</summary>
		private static T[] HeldChildren<T>(Transform parent, string name, int count) where T : Component
		{
			T[] children = new T[count];
			for (int i = 0; i < count; i++)
			{
				children[i] = BattleChild(BattleChild(parent, name + i).transform, "Icon").AddComponent<T>();
				Wire(children[i], 0);
				Fill(children[i]);
			}
			return children;
		}

		private static GameObject[] Objects(Transform parent, string name, int count)
		{
			GameObject[] objects = new GameObject[count];
			for (int i = 0; i < count; i++) objects[i] = BattleChild(parent, name + i);
			return objects;
		}

		private static GameObject BattleChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent, false);
			return child;
		}

		private static void Button(Transform parent, string name, UnityAction call)
		{
			GameObject go = BattleChild(parent, name);
			go.AddComponent<Image>();
			go.AddComponent<Button>().onClick.AddListener(call);
		}

		/// <summary>A prefab holding component T on its root (found by GetComponentsInChildren or GetComponent on the root).</summary>
		private static GameObject IconPrefab<T>(params Type[] more) where T : Component
		{
			return Engine.AddPrefab("Host/Battle/" + typeof(T).Name + "/" + Guid.NewGuid().ToString("N"), go =>
			{
				T icon = go.AddComponent<T>();
				Wire(icon, 0);
				// Its lists too (the rarity stars).
				Fill(icon);
				foreach (Type t in more) go.AddComponent(t);
				Wired(go.transform);
			});
		}
	}
}
