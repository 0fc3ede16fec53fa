/*
 * Plays a staged reveal of summon results. StartAnimation resets the view, prices the retry button
 * and preloads one hidden monster model per distinct unit base, then shows stage one until
 * FinishAnimation1 slides stage two in. Once that slide ends, Update drives UpdateAnim2, which
 * every 0.25 seconds flies the next result icon in and, for monsters or converted items, switches
 * to stage three to show a model. Stage two's ticking waits while stage three is shown, and
 * DeleteUnit returns to stage two so it resumes. After the last item the two buttons scale in and
 * the cover is removed; Skip jumps to the next model reveal or to the end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using uTools;


public class SummonAnimation : MonoBehaviour
{
    /// <summary>
    /// The three stage panels; UpdateAnim2 only advances while the second one is active.
    /// </summary>
    [SerializeField] GameObject[] animationObjects;
    /// <summary>
    /// Result slots indexed by item position in StartAnimation, so a summon must not return more
    /// items than there are icons.
    /// </summary>
    [SerializeField] SummonAnimationIcon[] icons;
    [SerializeField] uTweenPosition anim2Pos;
    /// <summary>
    /// The two end buttons: StartAnimation shrinks them to zero and PopUpButton scales them in.
    /// </summary>
    [SerializeField] uTweenScale[] buttonScale;
    [SerializeField] GameObject iconStartObject;
    [SerializeField] GameObject unitContent;

    [SerializeField] UnityEngine.UI.Image unitElement;

    [SerializeField] UnityEngine.UI.Button retryButton;
    [SerializeField] UnityEngine.UI.Text retryPrice;
    [SerializeField] UnityEngine.UI.Image retryItem;

    [SerializeField] uTweenRotation tweenRot;

    [SerializeField] ItemDetailDialog idd;
    [SerializeField] ObtainItemIcon oii;

    [SerializeField] GameObject convertText;

    [SerializeField] SummonDialog sd;

    [SerializeField] GameObject cover;

    [SerializeField] AssetBundleAudioController assetBundleAudioControllerUnit;

    [SerializeField] AssetBundleAudioController assetBundleAudioControllerItem;

    ItemAddData[] itemData;
    /// <summary>
    /// Index of the next item to reveal; it runs one past the item count so the buttons appear one
    /// interval after the last icon.
    /// </summary>
    int itemIdx;
    /// <summary>
    /// Seconds since the last reveal; StartAnimation sets it to timer so the first tick of the loop
    /// reveals at once.
    /// </summary>
    float counter;

    /// <summary>
    /// Null while no reveal loop runs; FinishEnterAnimation2 sets it and the loop clears it when
    /// the buttons pop up.
    /// </summary>
    System.Action updateAnim2;

    /// <summary>
    /// Preloaded monster models named "Monster" plus the unit base id; that name is the key used to
    /// avoid duplicates and to pick the model to show.
    /// </summary>
    List<GameObject> unitList = new List<GameObject>();

    /// <summary>
    /// Gacha ids used to price the retry button.
    /// </summary>
    int silver1GachaId { get { return 1; } }
    int silver10GachaId { get { return 2; } }
    int gold1GachaId { get { return 3; } }
    int freeGachaId { get { return 6; } }
    /// <summary>
    /// Local y values stage two slides between, from posOut down to posIn.
    /// </summary>
    float posIn { get { return 0f; } }
    float posOut { get { return 150f; } }
    /// <summary>
    /// Seconds between two reveals.
    /// </summary>
    float timer { get { return 0.25f; } }

    /// <summary>
    /// Editor reset: fills the panel and icon arrays by looking up children named Animation1 to
    /// Animation3 and SummonAnimationIcon1 to SummonAnimationIcon10.
    /// </summary>
    void Reset()
    {
        animationObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            animationObjects[i] = transform.FindDeep("Animation" + (i + 1), true);
        }

        icons = new SummonAnimationIcon[10];
        for (int i = 0; i < 10; i++)
        {
            icons[i] = transform.FindDeep("SummonAnimationIcon" + (i + 1), true).GetComponent<SummonAnimationIcon>();
        }
    }

    /// <summary>
    /// Attaches the detail-dialog click handler to all ten icons each time the view is enabled.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < 10; i++)
        {
            icons[i].SetClickAction(ClickIcon);
        }
    }

    void ClickIcon(int _mstType, int _mstId, int _volume)
    {
        idd.SetInfo(_mstType, _mstId, _volume);
    }

    public void StartAnimation(int _gachaId, params ItemAddData[] _items)
    {
        // Destroys the models preloaded by the previous run before the list is replaced further
        // down.
        for (int i = 0, iMax = unitList.Count; i < iMax; i++)
        {
            GameObject.DestroyObject(unitList[i]);
        }

        // Clearing isButton lets PopUpButton run again for this summon.
        isButton = false;
        oii.gameObject.SetActive(false);
        convertText.SetActive(false);
        // Turning the object off and on re-runs OnEnable, and with it the icon click setup.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // The cover stays on until PopUpButton removes it.
        cover.SetActive(true);

        if (!TutorialManagerBase.isTutorial)
        {
            // A retry after the free gacha is priced as the single gold gacha.
            if (_gachaId == freeGachaId)
            {
                _gachaId = gold1GachaId;
            }

            MstRewardWeightDto mrwd = null;
            {
                mrwd = CityDataManager.LoadMstRewardWeightFromId(_gachaId);
            }

            int price = mrwd.buyPrice;
            retryPrice.text = price.ToString();
            // Buy type 1 shows the item icon as the currency sprite; any other type shows the
            // diamond.
            if (mrwd.buyType == 1)
            {
                retryItem.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_3");
            }
            else
            {
                retryItem.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/diamond");
            }

            // Silver gachas are paid with call tickets, so retry is enabled only when the held
            // volume covers the price, e.g. a price of 10 with 7 tickets disables it; with no
            // ticket record it is disabled too.
            if (_gachaId == silver1GachaId || _gachaId == silver10GachaId)
            {
                TblItemDto sjwi = null;
                {
                    sjwi = CityDataManager.LoadTblItemFromMstTypeAndMstId(
                        (int)ItemType.Silver,
                        (int)SilverId.CallTicket);
                }

                if (sjwi != null)
                {
                    retryButton.interactable = sjwi.volumeCurrent >= price;

                }
                else
                {
                    retryButton.interactable = false;
                }
            }
            else
            {
                // Other gachas leave retry enabled without checking a balance here.
                retryButton.interactable = true;
            }

        }
        else
        {
            // During the tutorial retry is disabled and shown with price 0 and the diamond sprite.
            retryButton.interactable = false;
            retryPrice.text = "0";
            retryItem.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/diamond");
        }


        itemData = _items;
        itemIdx = 0;
        buttonScale[0].transform.SetLocalScale(0f);
        buttonScale[1].transform.SetLocalScale(0f);

        unitList = new List<GameObject>();

        // Sets up one icon per item and preloads, hidden, the model each monster or converted item
        // will show; CreateUnit and CreateUnitIcon later only toggle these models and never load
        // them.
        for (int i = 0, iMax = itemData.Length; i < iMax; i++)
        {
            icons[i].gameObject.SetActive(true);
            icons[i].SetInfo(itemData[i]);
            icons[i].Initialize();

            // Several results can share a unit base, and only the first instantiates its model; a
            // missing prefab is skipped, leaving that reveal without a model.
            if (itemData[i].type == (int)ItemType.Monster)
            {
                MstUnitDto mud = CityDataManager.LoadMstUnitFromId(itemData[i].id);
                MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

                bool isMonster = false;
                for (int j = 0, jMax = unitList.Count; j < jMax; j++)
                {
                    if (unitList[j].name == "Monster" + mubd.id)
                    {
                        isMonster = true;
                        break;
                    }
                }

                if (isMonster)
                {
                    continue;
                }

                GameObject unit = Resources.Load<GameObject>("Prefabs/Monster/Monster" + mubd.id);
                if (unit == null)
                {
                    continue;
                }

                unit = GameObject.Instantiate(unit);
                unit.name = "Monster" + mubd.id;
                unit.transform.SetParent(unitContent.transform, false);
                unit.transform.SetLocalPosition(Vector3.zero);
                unit.transform.SetLocalScale(0.88f);

                unit.SetActive(false);
                unitList.Add(unit);
            }

            else if (itemData[i].beforeChangeId > 0)
            {
                // A converted item (beforeChangeId above zero) preloads the model of the unit it
                // was converted from, keyed the same way.
                MstUnitDto mud = CityDataManager.LoadMstUnitFromId(itemData[i].beforeChangeId);
                MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

                bool isMonster = false;
                for (int j = 0, jMax = unitList.Count; j < jMax; j++)
                {
                    if (unitList[j].name == "Monster" + mubd.id)
                    {
                        isMonster = true;
                        break;
                    }
                }

                if (isMonster)
                {
                    continue;
                }

                GameObject unit = Resources.Load<GameObject>("Prefabs/Monster/Monster" + mubd.id);

                if (unit == null)
                {
                    continue;
                }

                unit = GameObject.Instantiate(unit);
                unit.name = "Monster" + mubd.id;
                unit.transform.SetParent(unitContent.transform, false);
                unit.transform.SetLocalPosition(Vector3.zero);
                unit.transform.SetLocalScale(0.88f);

                unit.SetActive(false);
                unitList.Add(unit);
            }
        }

        // Slots beyond the item count are hidden.
        for (int i = itemData.Length, iMax = icons.Length; i < iMax; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        // Stage one starts here; FinishAnimation1 moves on to stage two.
        animationObjects[0].SetActive(true);
        animationObjects[1].SetActive(false);
        animationObjects[2].SetActive(false);
        counter = timer;
    }

    /// <summary>
    /// Switches to stage two and slides it from y 150 down to 0; when the slide ends
    /// FinishEnterAnimation2 starts the reveal loop. Listeners are cleared first so a replay does
    /// not add a second handler.
    /// </summary>
    public void FinishAnimation1()
    {
        animationObjects[0].SetActive(false);
        animationObjects[1].SetActive(true);

        anim2Pos.transform.SetLocalPositionY(posOut);
        anim2Pos.from = anim2Pos.transform.localPosition;
        anim2Pos.to = new Vector3(0f, posIn, 0f);
        anim2Pos.onFinished.RemoveAllListeners();
        anim2Pos.onFinished.AddListener(FinishEnterAnimation2);
        anim2Pos.RePlay(uTools.PlayDirection.Forward);
    }

    /// <summary>
    /// Leaves an already installed loop alone; Skip also calls this so the loop runs even if the
    /// slide has not finished.
    /// </summary>
    void FinishEnterAnimation2()
    {
        if (updateAnim2 == null)
        {
            updateAnim2 = UpdateAnim2;
        }
    }

    void Update()
    {
        if (updateAnim2 != null)
        {
            updateAnim2();
        }
    }

    /// <summary>
    /// With 3 items the icons are revealed at itemIdx 0, 1 and 2 on successive 0.25 second ticks,
    /// and the tick that raises itemIdx to 4 pops the buttons and stops the loop.
    /// </summary>
    void UpdateAnim2()
    {
        // Waits while stage two is hidden, which is the case while stage three shows a model,
        // until DeleteUnit or Skip brings stage two back.
        if (!animationObjects[1].activeSelf)
        {
            return;
        }

        counter += Time.deltaTime;
        if (counter >= timer)
        {
            // Ticks past the last item only advance the index.
            if (itemIdx < itemData.Length)
            {
                icons[itemIdx].StartAnimation(iconStartObject.transform.position);

                // Monsters show their model with the unit sound, converted items show the source
                // model turning into the item with the item sound, and other items only fly their
                // icon; a missing audio controller is skipped.
                if (itemData[itemIdx].type == (int)ItemType.Monster)
                {
                    CreateUnit(itemData[itemIdx]);
                    if (assetBundleAudioControllerUnit)
                    {
                        assetBundleAudioControllerUnit.Play();
                    }
                }
                else if (itemData[itemIdx].beforeChangeId > 0)
                {
                    CreateUnitIcon(itemData[itemIdx]);
                    if (assetBundleAudioControllerItem)
                    {
                        assetBundleAudioControllerItem.Play();
                    }
                }
            }

            itemIdx++;
            counter = 0f;
            if (itemIdx == itemData.Length + 1)
            {
                PopUpButton();
                updateAnim2 = null;
            }
        }
    }

    /// <summary>
    /// Shows stage three with only the matching preloaded model active plus its element icon,
    /// turning it in from 90 to 0 degrees over 0.5 seconds. Clearing onFinished removes any Middle
    /// handler left by CreateUnitIcon, so the item swap does not run on a plain monster reveal.
    /// </summary>
    void CreateUnit(ItemAddData _data)
    {
        animationObjects[1].SetActive(false);
        animationObjects[2].SetActive(true);
        convertText.SetActive(false);
        oii.gameObject.SetActive(false);

        MstUnitDto mud = CityDataManager.LoadMstUnitFromId(_data.id);
        MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

        for (int i = 0, iMax = unitList.Count; i < iMax; i++)
        {
            unitList[i].SetActive(unitList[i].name == "Monster" + mubd.id);
        }

        unitElement.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element);

        tweenRot.duration = 0.5f;
        tweenRot.transform.SetLocalEulerAnglesY(90f);
        tweenRot.from = tweenRot.transform.localEulerAngles;
        tweenRot.to = new Vector3(0f, 0f, 0f);
        tweenRot.RePlay(uTools.PlayDirection.Forward);
        tweenRot.onFinished.RemoveAllListeners();
    }

    /// <summary>
    /// Shows the source unit's model in stage three and turns it from 90 to -90 degrees over one
    /// second, after which Middle swaps it for the obtained item; oii is filled here but kept
    /// hidden until Middle.
    /// </summary>
    void CreateUnitIcon(ItemAddData _data)
    {
        animationObjects[1].SetActive(false);
        animationObjects[2].SetActive(true);

        MstUnitDto mud = CityDataManager.LoadMstUnitFromId(_data.beforeChangeId);
        MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);

        for (int i = 0, iMax = unitList.Count; i < iMax; i++)
        {
            unitList[i].SetActive(unitList[i].name == "Monster" + mubd.id);
        }

        unitElement.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element);
        convertText.SetActive(false);
        oii.gameObject.SetActive(false);
        oii.SetInfo(_data);

        tweenRot.duration = 1f;
        tweenRot.transform.SetLocalEulerAnglesY(90f);
        tweenRot.from = tweenRot.transform.localEulerAngles;
        tweenRot.to = new Vector3(0f, -90f, 0f);
        tweenRot.RePlay(uTools.PlayDirection.Forward);
        tweenRot.onFinished.RemoveAllListeners();
        tweenRot.onFinished.AddListener(Middle);
    }

    /// <summary>
    /// Second half of a conversion: hides every model, shows the item icon and conversion text and
    /// turns them in from 90 to 0 degrees over 0.5 seconds; the listener is removed so this runs
    /// once.
    /// </summary>
    void Middle()
    {
        for (int i = 0, iMax = unitList.Count; i < iMax; i++)
        {
            unitList[i].SetActive(false);
        }

        oii.gameObject.SetActive(true);
        convertText.SetActive(true);
        tweenRot.duration = 0.5f;
        tweenRot.transform.SetLocalEulerAnglesY(90f);
        tweenRot.from = tweenRot.transform.localEulerAngles;
        tweenRot.to = new Vector3(0f, 0f, 0f);
        tweenRot.RePlay(uTools.PlayDirection.Forward);
        tweenRot.onFinished.RemoveAllListeners();
    }

    /// <summary>
    /// Closes the model view and shows stage two again, which lets UpdateAnim2 continue.
    /// </summary>
    public void DeleteUnit()
    {
        animationObjects[1].SetActive(true);
        animationObjects[2].SetActive(false);
    }

    bool isButton = false;
    /// <summary>
    /// Runs once per summon, guarded by isButton: scales both buttons in, removes the cover and, in
    /// the tutorial, advances the tutorial index by one.
    /// </summary>
    void PopUpButton()
    {
        if (isButton)
        {
            return;
        }

        isButton = true;
        buttonScale[0].RePlay(uTools.PlayDirection.Forward);
        buttonScale[1].RePlay(uTools.PlayDirection.Forward);
        cover.SetActive(false);


        if (TutorialManagerBase.isTutorial)
        {
            TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
        }
    }


    /// <summary>
    /// Hides the view; in the tutorial it also closes the summon dialog.
    /// </summary>
    public void ClickButton()
    {
        gameObject.SetActive(false);
        if (TutorialManagerBase.isTutorial)
        {
            sd.Close();
        }
    }

    /// <summary>
    /// Ignored in the tutorial and once the buttons are up.
    /// </summary>
    public void Skip()
    {
        if (TutorialManagerBase.isTutorial || isButton)
        {
            return;
        }

        // Starts the loop in case the stage two slide has not finished.
        FinishEnterAnimation2();

        animationObjects[0].SetActive(false);
        animationObjects[1].SetActive(true);
        animationObjects[2].SetActive(false);

        // Icons already started are snapped to their end state unless they were skipped before.
        for (int i = 0, iMax = itemIdx; i < iMax; i++)
        {
            if (!icons[i].isSkip)
            {
                icons[i].Skip();
            }
        }

        // Snaps pending icons in order and stops at the next monster or converted item, showing
        // its model; itemIdx moves past it so the next Skip continues after it. Example: item,
        // item, monster, item with itemIdx 0 snaps three icons, shows the monster and leaves
        // itemIdx at 3.
        for (int i = itemIdx, iMax = itemData.Length; i < iMax; i++)
        {
            icons[i].Skip();

            itemIdx++;

            if (itemData[i].type == (int)ItemType.Monster)
            {
                CreateUnit(itemData[i]);
                break;
            }
            else if (itemData[i].beforeChangeId > 0)
            {
                CreateUnitIcon(itemData[i]);
                break;
            }
        }

        // When no item is left the buttons pop up at once, even while the last model is still
        // shown.
        if (itemIdx >= itemData.Length)
        {
            PopUpButton();
            updateAnim2 = null;
        }

        sd.SeSkip();
    }
}
