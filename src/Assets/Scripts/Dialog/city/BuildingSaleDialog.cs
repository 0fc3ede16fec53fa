/*
 * A confirmation dialog that sells a building or, for category 1, removes an obstacle. SetBuilding
 * fills in the icon, the localized title and description, and the price. It also shows a cover
 * over the button when the user's level is too low or a prerequisite building still exists. Sale
 * checks the coins first and opens the shop when they are too few. Otherwise it sends one server
 * request, guarded by isConnecting. Types 31–34 use the obstacle endpoint and refresh the
 * extension dialog; other types start a sale, whose returned record replaces the building's table
 * data before the building reloads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingSaleDialog : DialogScale
{
    private BuildingBase selectBb;
    [SerializeField] private Image buildingIcon;
    [SerializeField] private Text salePrice;
    [SerializeField] private Image saleIcon;
    [SerializeField] private Text[] title;
    [SerializeField] private Text des;
    [SerializeField] private GameObject buttonCover;
    [SerializeField] private Text buttonCoverText;
    [SerializeField] private ExtensionDialog ed;

    /// <summary>
    /// Set by Sale before a request. Cleared only by SetBuilding and ResultStartSaleBuilding. While
    /// true, Sale sends nothing more.
    /// </summary>
    bool isConnecting;

    [SerializeField]
    private ShopDialog sd;

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    public void SetBuilding(BuildingBase _bb)
    {
        selectBb = _bb;
        isConnecting = false;
        // Category 0 loads from the Building folder and any other category from Decoration;
        // category 1 overwrites this later with the removal image.
        if (selectBb.mst.category == 0)
        {
            buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Building/building_" + selectBb.mst.type + "_" + selectBb.mst.imageLevel);
        }
        else
        {
            buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Field/Decoration/building_" + selectBb.mst.type + "_" + selectBb.mst.imageLevel);
        }
        // Any category other than 1 is a sale: the price gets a "+" and the button cover stays
        // hidden.
        if (selectBb.mst.category != 1)
        {
            salePrice.text = "+" + selectBb.mst.salePrice;
            for (int i = 0; i < title.Length; ++i)
            {
                if (CityDataManager.Language == Language.English)
                {
                    title[i].text = "Sale";
                }
                else
                {
                    title[i].text = "売却";
                }
            }
            if (CityDataManager.Language == Language.English)
            {
                des.text = "Do you want to sell this building?";
            }
            else
            {
                des.text = "この建物を売却しますか？";
            }
            buttonCover.SetActive(false);
            saleIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_c_sell");
        }
        else
        {
            for (int i = 0; i < title.Length; ++i)
            {
                if (CityDataManager.Language == Language.English)
                {
                    title[i].text = "Remove";
                }
                else
                {
                    title[i].text = "撤去";
                }
            }
            if (CityDataManager.Language == Language.English)
            {
                des.text = "Do you want to remove this obstacle?";
            }
            else
            {
                des.text = "この障害物を撤去しますか？";
            }
            buildingIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/removal");
            saleIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_c_removal_1");
            // Types 32–34 need the building of the type just below to be gone. Type 33 checks for
            // type 32 and asks for island extension Lv 2 (33 − 31).
            if (_bb.mst.type >= 32 && _bb.mst.type <= 34)
            {
                if (_bb.bc.ExistsBuildingFromType(_bb.mst.type - 1))
                {
                    if (CityDataManager.Language == Language.English)
                    {
                        buttonCoverText.text = "Please go to \"island extension of Lv" + (_bb.mst.type - 31) + "\" ahead";
                    }
                    else
                    {
                        buttonCoverText.text = "先に\"島の拡張 Lv" + (_bb.mst.type - 31) + "\"を行ってください";
                    }
                    buttonCover.SetActive(true);
                }
                else
                {
                    if (CityDataManager.Language == Language.English)
                    {
                        buttonCoverText.text = "Require Lv." + selectBb.mst.unlockUserLevel;
                    }
                    else
                    {
                        buttonCoverText.text = "必要Lv." + selectBb.mst.unlockUserLevel;
                    }
                    // The cover shows only when the unlock level is above the user's level.
                    buttonCover.SetActive(selectBb.mst.unlockUserLevel > CityDataManager.User.level);
                }
            }
            else
            {
                if (CityDataManager.Language == Language.English)
                {
                    buttonCoverText.text = "Require Lv." + selectBb.mst.unlockUserLevel;
                }
                else
                {
                    buttonCoverText.text = "必要Lv." + selectBb.mst.unlockUserLevel;
                }
                buttonCover.SetActive(selectBb.mst.unlockUserLevel > CityDataManager.User.level);
            }


            // The minus sign is removed for display, so a salePrice of -500 shows "500".
            salePrice.text = selectBb.mst.salePrice.ToString().Replace("-", "");
            // Adding salePrice to the coins gives the balance after removal; a negative result
            // turns the price red.
            if (CityDataManager.User.coin + selectBb.mst.salePrice < 0)
            {
                salePrice.text = Define.TEXT_RED(salePrice.text);
            }
        }
        Open();
    }

    public void Sale()
    {
        // With 300 coins and a salePrice of -500 the sum is -200, so the shop opens. On close,
        // SetBuilding runs again to redraw the price colour, and the action removes itself.
        if (CityDataManager.User.coin + selectBb.mst.salePrice < 0)
        {

            sd.SetCloseAction(() =>
            {
                SetBuilding(selectBb);
                sd.RemoveCloseAction();
            });
            sd.Open(1);
            return;
        }

        // The guard comes after the coin check, so the shop path never sets the flag.
        if (isConnecting)
        {
            return;
        }
        isConnecting = true;

        // These types return a user record, which goes to the building's result handler. The
        // extension dialog is then refreshed and this dialog closes; the flag stays set until the
        // next SetBuilding.
        if (selectBb.mst.type == 31 || selectBb.mst.type == 32 || selectBb.mst.type == 33 || selectBb.mst.type == 34)
        {
            Service.Execute<TblUserDtoMirror>(
                ServiceAuthor.Cytevel,
                Cytevel.SaleBuildingObstacle,
                new int?[] { selectBb.Tbl.id },
                null,
                null,
                r =>
                {
                    selectBb.ResultFinishSaleBuilding(r);
                    ed.SetInfo();
                    Close();
                },
                () =>
                {
                    Debug.Log("Failure");
                });
        }
        else
        {
            // Other types start a sale, and the server returns the updated building record to
            // ResultStartSaleBuilding.
            Service.Execute<TblBuildingDto>(
                ServiceAuthor.Cytevel,
                Cytevel.StartSaleBuilding,
                new int?[] { selectBb.Tbl.id },
                null,
                null,
                ResultStartSaleBuilding,
                () =>
                {
                    Debug.Log("Failure");
                });
        }
    }

    private void ResultStartSaleBuilding(TblBuildingDto _tbd)
    {
        // The flag is cleared first, then the returned record replaces Tbl so that LoadBuilding
        // redraws from the new data.
        isConnecting = false;
        selectBb.Tbl = _tbd;
        selectBb.LoadBuilding();
        Close();
    }
}
