/*
 * A dialog where the player picks how many facilities (from 1 to maxNum) should run a building
 * menu entry, and sees the yield icon and value and the total coin cost. SetInfo must run first
 * because it stores the menu data and the limit that ClickArrow, UpdateSlider and ClickButton
 * read. The arrows and the slider both move useNum and keep the slider, the count text and the
 * cost text in step. The cost text turns red when the coins are too few. ClickButton either opens
 * the shop or passes the count to the menu dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingProductionDialog : DialogScale
{
    [SerializeField] private Image buildingIcon;
    [SerializeField] private Image valueIcon;
    [SerializeField] private Text valueText;
    [SerializeField] private Text numText;
    [SerializeField] private Slider slider;
    [SerializeField] private Text sliderText;
    [SerializeField] private Text needCoin;
    [SerializeField] private GameObject priceObject;
    [SerializeField] private GameObject textObject;

    private MstBuildingMenuDto mbmd;
    private int useNum;
    private int maxNum;

    [SerializeField]
    private BuildingMenuDialog bmd;
    [SerializeField]
    private ShopDialog sd;

    public void SetInfo(MstBuildingMenuDto _mbmd ,int _maxNum)
    {
        // The count restarts at 1 on every call, including the call made again from the shop's
        // close action in ClickButton.
        useNum = 1;
		maxNum = _maxNum;
        mbmd = _mbmd;

        slider.value = useNum;
        slider.maxValue = maxNum;
        // The text starts with a literal "1" to match the reset above; with maxNum 5 it shows
        // "1/5".
        sliderText.text = "1" + "/" + maxNum;
        if (CityDataManager.Language == Language.English)
        {
            numText.text = "Facility that can be performed " + maxNum.ToString();
        }
        else
        {
            numText.text = "実行できる施設 " + maxNum.ToString();
        }
        buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MenuIcon/menu_" + _mbmd.imageId, "");
        // Type 2 shows stress instead of value; the Wood case below replaces this text again.
        if (_mbmd.buildingType == 2) 
        {
            valueText.text = _mbmd.stress.ToString();
        }
        else
        {
            valueText.text = _mbmd.value.ToString();
        }

        switch ((BuildingType)_mbmd.buildingType)
        {
            case BuildingType.Food:
                valueIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/food");
                break;
            case BuildingType.Mine:
                valueIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/coin");
                break;
            case BuildingType.Wood:
                // For Wood, value is a 1-based index into the wood master list: value 3 reads
                // list[2], and that entry's own value becomes the displayed number.
                MstWoodDto mwd = CityDataManager.mstWood.list[_mbmd.value - 1];
                valueIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + mwd.itemId);
                valueText.text = mwd.value.ToString();
                break;
        }

        // The icon is hidden when value is zero or negative, whichever case the switch took.
        valueIcon.gameObject.SetActive(_mbmd.value > 0);

        // This is the unit price, which is also the total here because useNum is 1.
        needCoin.text = _mbmd.price.ToString();
        priceObject.SetActive(_mbmd.price > 0);
        textObject.SetActive(_mbmd.price <= 0);
        Open();
    }

    public void ClickArrow(int _add)
    {
        // Steps that would leave the range 1..maxNum are ignored; with useNum 5 and maxNum 5, an
        // _add of +1 changes nothing.
        if (useNum + _add < 1 || useNum + _add > maxNum)
        {
            return;
        }
        useNum += _add;
        // The total is unit price times count, e.g. 20 × 3 = 60. A shortfall only colours the text
        // red and does not block the step.
        needCoin.text = (mbmd.price * useNum).ToString();
        if(CityDataManager.User.coin < mbmd.price * useNum)
        {
            needCoin.text = Define.TEXT_RED(needCoin.text);
        }
        slider.value = useNum;
        sliderText.text = useNum + "/" + maxNum;
    }

    public void UpdateSlider()
    {
        // The slider value is cut down to an int, and writing it back below snaps the slider to
        // that whole number.
        useNum = (int)slider.value;
        needCoin.text = (mbmd.price * useNum).ToString();
        if (CityDataManager.User.coin < mbmd.price * useNum)
        {
            needCoin.text = Define.TEXT_RED(needCoin.text);
        }
        slider.value = useNum;
        sliderText.text = useNum + "/" + maxNum;
    }

    public void ClickButton()
    {
        // When coins are short, the shop opens, and its close action calls SetInfo again, which
        // resets the count to 1. The action then removes itself so it runs only once.
        if (CityDataManager.User.coin < mbmd.price * useNum)
        {
            sd.SetCloseAction(() =>
            {
                SetInfo(mbmd, maxNum);
                sd.RemoveCloseAction();
            });
            sd.Open(1);
        }
        else
        {
            // Otherwise the count goes to the menu dialog; this method neither closes this dialog
            // nor spends coins.
            bmd.SetUseBuildingNum(useNum);
        }
    }

}
