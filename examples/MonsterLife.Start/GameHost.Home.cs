// The City scene's home dialogs (SceneHome / SceneHomeNetwork): the notices and their message, the orders, the user's
// level-up and the review request it leads to, life buying and the header's life info, help, quit (Escape), the language
// change, the maintenance / version-up notice (MstFlagDialog, as the Title scene holds it too); and the home menu
// (MenuAnimation) with its buttons, their badges (UINotice, the shop's ShopUpdateFlag) and what each opens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>What the buttons of the home dialogs, the shop, the summon, the login rewards, achievements, presents and orders call (see GameHost.Buttons.cs).</summary>
		private static readonly Control[] homeControls =
		{
			// Every node template's button (a list's row: an achievement, a present, an order, a login day).
			Tap<NodeBase>("_getButton", n => n.OnClick),
			Made<NoticeNode>("Button", n => n.OnClick),
			Made<HelpDialogNode>("Button", n => n.OnClick),
			// The login rewards: the stamp, and the tabs between the stamps and the start dash.
			Tap<RewardLoginDialog>("_stampButton", d => d.ClickStamp),
			Tap<RewardLoginDialog>("_tabStartDashActive", d => d.OpenStartDash),
			Tap<RewardLoginDialog>("_tabStampActive", d => d.Open),
			// The achievements' tabs, one per AchieveType.
			Made<AchieveDialog>("Tab", Enum.GetNames(typeof(AchieveType)).Length, (d, i) => () => d.Set((AchieveType)i)),
			// The order display: the group's reward, and the jewels' way to the shop.
			Tap<OrderDisplayDialog>("getButton", d => d.ClickGetButton),
			Made<OrderDisplayDialog>("DiamondShop", d => d.OpenDiamondShop),
			// The header's life info closes on a tap as well as by its time.
			Made<LifeInfoDialog>("Close", d => d.Close),
			// The shop: an item's icon, the purchase's confirmation.
			Tap<ShopIcon>("button", i => i.OnClick),
			Made<BuyConfirmationDialog>("Buy", d => d.BuyConfirmation),
			// The summon's buttons (silver 1 and 10, gold 1 or the bonus, gold 10), and the reveal's retry, OK and skip (its cover).
			Tap<SummonDialog>("silver1Button", d => () => d.StartSummon(1)),
			Tap<SummonDialog>("silver10Button", d => () => d.StartSummon(2)),
			Tap<SummonDialog>("gold1Button", d => () => d.StartSummon(3)),
			Tap<SummonDialog>("gold10Button", d => () => d.StartSummon(4)),
			Tap<SummonAnimation>("retryButton", a => () => Get<SummonDialog>(a, "sd").RetrySummon()),
			Made<SummonAnimation>("OK", a => a.ClickButton),
			Tap<SummonAnimation>("cover", a => a.Skip),
		};

		/// <summary>
		/// The home dialogs the city's other dialogs link to (the quest and extra ready dialogs' life buying, the
		/// achievements' and present box's level-up): made before them, each joined to the scene's shop and obtained items.
		/// </summary>
		private static void HomeDialogs(Transform canvas)
		{
			HomeDialog<LevelUpDialog>(canvas, d =>
			{
				Set(d, "beforeValues", HomeTexts(d.transform, "Before", 3));
				Set(d, "afterValues", HomeTexts(d.transform, "After", 3));
				// The icon row sits in InfoFrame/Content; the frame's holder hides when nothing new opens.
				Get<GameObject>(d, "infoContent").transform.SetParent(CityChild(CityChild(d.transform, "Info").transform, "InfoFrame").transform, false);
				Set(d, "iconPrefab", Prefab<LevelUpIcon>());
			});
			HomeDialog<LifeBuyDialog>(canvas, d => AddButton(d.gameObject, "OK").onClick.AddListener(d.ClickOKButton));
			NoticeMessage message = HomeDialog<NoticeMessage>(canvas, d => AddButton(d.gameObject, "Close").onClick.AddListener(d.Close));
			HomeDialog<NoticeDialog>(canvas, d =>
			{
				NoticeNode node = Create<NoticeNode>(d.transform, n => Set(n, "_noticeMessage", message), 0, false);
				Set(d, "_node", node);
			});
			OrderListDialog old = HomeDialog<OrderListDialog>(canvas, d => Set(d, "olc", Node<OrderListNode>(Create<OrderContent>(d.transform, null, 0), n => Replace(n, "old", d))));
			HomeDialog<OrderDisplayDialog>(canvas, d =>
			{
				Set(d, "old", old);
				Set(d, "oc", Node<OrderCategoryNode>(Create<OrderContent>(d.transform, null, 0)));
				Set(d, "pc", Node<PresentNode>(Create<PresentContent>(d.transform, null, 0)));
			});
			Replace(old, "odd", cityObjects.OfType<OrderDisplayDialog>().Last());
			HomeDialog<LanguageCheckDialog>(canvas, d => AddButton(d.gameObject, "Yes").onClick.AddListener(d.ClickYes));
			// These stand active (their parts hidden, which hold their buttons): the quit dialog waits for Escape, the review
			// request loads its rows at once, the maintenance notice hooks the server's answers.
			HomeDialog<QuitDialog>(canvas, d =>
			{
				GameObject shown = Get<uTools.uTweenScale>(d, "dialog").gameObject;
				AddButton(shown, "Quit").onClick.AddListener(d.Quit);
				AddButton(shown, "Cancel").onClick.AddListener(d.Close);
				Get<uTools.uTweenAlpha>(d, "jl").gameObject.SetActive(false);
				shown.SetActive(false);
			}, true);
			HomeDialog<MstRatingDialog>(canvas, d =>
			{
				GameObject shown = Get<Canvas>(d, "_canvas").gameObject;
				Set(d, "_ratingContent", Create<RatingContent>(shown.transform, null, 1));
				AddButton(shown, "Positive").onClick.AddListener(d.ClickPositive);
				AddButton(shown, "Later").onClick.AddListener(d.ClickLater);
				AddButton(shown, "Negative").onClick.AddListener(d.ClickNegative);
				AddButton(shown, "Close").onClick.AddListener(d.Close);
			}, true);
			cityObjects.Add(Create<MstFlagDialog>(canvas, MstFlagLayout));
		}

		/// <summary>
		/// The home menu's buttons (each opens its dialog, its badge counting what waits there), the menu's own button, the
		/// help list, and the header's life info; made once the dialogs they open are in the scene.
		/// </summary>
		private static void HomeMenu(Transform canvas, MenuAnimation ma, CityDataManager cdm)
		{
			HelpMessage hm = Get<HelpMessage>(cdm, "hm");
			HelpDialog help = HomeDialog<HelpDialog>(canvas, d =>
				Set(d, "_node", Create<HelpDialogNode>(d.transform, n => Set(n, "_helpMessage", hm), 0, false)));
			ShopDialog sd = InScene<ShopDialog>();

			Get<Image>(ma, "menu").gameObject.AddComponent<Button>().onClick.AddListener(ma.OnClick);
			Set(ma, "time", 0.2f);
			GameObject buttons = CityChild(ma.transform, "Buttons");
			MenuButton(ma, buttons, "Unit", InScene<UnitCatalogDialog>().OpenFromUI, UINoticeType.Unit);
			MenuButton(ma, buttons, "Item", InScene<ItemDialog>().Open, UINoticeType.Item);
			GameObject shop = MenuButton(ma, buttons, "Shop", () => sd.Open((int)ShopDialog.ShopMenu.Jewel));
			MenuButton(ma, buttons, "Achieve", InScene<AchieveDialog>().Open, UINoticeType.Achieve);
			GameObject present = MenuButton(ma, buttons, "Present", InScene<PresentBoxDialog>().Open);
			ma.GetComponentInChildren<PresentUINotice>(true).transform.SetParent(present.transform, false);
			GameObject order = MenuButton(ma, buttons, "Order", InScene<OrderListDialog>().Open, UINoticeType.Order);
			Create<UINotice>(order.transform, n => Set(n, "_uiNoticeType", UINoticeType.OrderOpen), 0);
			MenuButton(ma, buttons, "Notice", InScene<NoticeDialog>().Open, UINoticeType.Notice);
			MenuButton(ma, buttons, "Help", help.Open);
			MenuButton(ma, buttons, "Quest", InScene<QuestAreaDialog>().Open);
			MenuButton(ma, buttons, "Extra", InScene<ExtraDialog>().Open, UINoticeType.Extra);
			// The login rewards (its badge: a stamp or a start-dash day waiting); the stamp button sits on the stamps' page, the
			// start-dash tab in its holder, shown once the start dash has a day.
			RewardLoginDialog rld = Get<RewardLoginDialog>(cdm, "rld");
			MenuButton(ma, buttons, "Stamp", rld.Open, UINoticeType.Stamp);
			Get<GameObject>(rld, "_stampButton").transform.SetParent(Get<GameObject>(rld, "_stamp").transform, false);
			Get<GameObject>(rld, "_tabStartDashActive").transform.SetParent(Get<GameObject>(rld, "_tabStartDash").transform, false);
			// The pick-up summon's button sits on its panel, shown while the event runs.
			SummonDialog std = InScene<SummonDialog>();
			AddButton(Get<GameObject>(std, "eventGacha"), "PickUp5").onClick.AddListener(() => std.StartSummon(5));

			// The shop's badge: the count of timed tabs whose lineup has changed, and a mark on each such tab of the shop.
			GameObject toggles = Get<GameObject>(sd, "_toggles");
			Image[] tabMarks = Enumerable.Range(0, 7).Select(tab =>
			{
				Button button = AddButton(toggles, "Tab" + tab);
				button.onClick.AddListener(() => sd.ClickTab(tab));
				Image mark = CityAdd<Image>(button.transform, "New");
				mark.gameObject.SetActive(false);
				return mark;
			}).ToArray();
			Create<ShopUpdateFlag>(shop.transform, f =>
			{
				Set(f, "shopDialog", sd);
				Set(f, "_shopScroll", Get<ShopScroll[]>(sd, "_shopScroll"));
				Set(f, "shopFlagImages", tabMarks);
				Get<Text>(f, "text").transform.SetParent(Get<Image>(f, "flagImage").transform, false);
			}, 0);

			// The header's life: a tap shows when life comes back.
			CityFrontUIUser user = canvas.GetComponentInChildren<CityFrontUIUser>(true);
			LifeInfoDialog info = Create<LifeInfoDialog>(canvas, d => Set(d, "cityFrontUIUser", user), 0, false);
			Set(user, "lifeInfoDialog", info);
			Get<Text[]>(user, "_life")[0].gameObject.AddComponent<Button>().onClick.AddListener(info.TimeLimitOpen);
		}

		/// <summary>
		/// The maintenance / version-up notice: one content per MstFlagDto.category (0 maintenance, 1 version up), its
		/// button the dialog's YES.
		/// </summary>
		private static void MstFlagLayout(MstFlagDialog dialog)
		{
			Transform parent = Get<Canvas>(dialog, "_canvas").transform;
			foreach (string name in new[] { "Maintenance", "VersionUp" })
			{
				GameObject content = new GameObject(name);
				content.transform.SetParent(parent, false);
				MaintenaceContent maintenaceContent = content.AddComponent<MaintenaceContent>();
				Wire(maintenaceContent, 0);
				Get<GameObject>(maintenaceContent, "_buttonObject").AddComponent<Button>().onClick.AddListener(dialog.ClickYES);
				Get<List<MaintenaceContent>>(dialog, "_maintenaceContentList").Add(maintenaceContent);
			}
		}

		/// <summary>A menu button (shown and hidden by the menu's animation) that opens what it names, with its badge.</summary>
		private static GameObject MenuButton(MenuAnimation ma, GameObject buttons, string name, UnityEngine.Events.UnityAction open, UINoticeType? badge = null)
		{
			Button button = AddButton(buttons, name);
			button.onClick.AddListener(open);
			Text label = CityAdd<Text>(button.transform, "Label");
			label.text = name;
			if (badge.HasValue) Create<UINotice>(button.transform, n => Set(n, "_uiNoticeType", badge.Value), 0);
			Get<List<MenuAnimation.AnimationComponent>>(ma, "animationComponentList").Add(new MenuAnimation.AnimationComponent
			{
				target = (RectTransform)button.transform,
				image = button.image,
				text = label,
				posCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f),
				sclXCurve = new AnimationCurve(),
				sclYCurve = new AnimationCurve(),
			});
			return button.gameObject;
		}

		/// <summary>
		/// A home dialog as the scene holds it (closed unless active): its own parts made (Wire), then layout sets what its
		/// prefab lays out, then its other references are linked to the scene's objects made so far, as CityDialog does.
		/// </summary>
		private static T HomeDialog<T>(Transform canvas, Action<T> layout, bool active = false) where T : Component
		{
			T dialog = Create<T>(canvas, d =>
			{
				Wire(d, 0);
				layout(d);
				Join(d, 1, cityObjects.ToArray());
			}, 0, active);
			cityObjects.Add(dialog);
			return dialog;
		}

		private static T InScene<T>() where T : Component { return cityObjects.OfType<T>().First(); }

		private static Text[] HomeTexts(Transform parent, string prefix, int count)
		{
			return Enumerable.Range(0, count).Select(i => CityAdd<Text>(parent, prefix + i)).ToArray();
		}
	}
}
