/*
 * Shows a tutorial image for a TutorialType only the first time it is requested, using a
 * PlayerPrefs flag per type, and picks the English image when the language is English.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : DialogScale
{
    const string PLAYERPREFS_KEY_HEADER_TUTORIAL_TYPE = "TutorialType_";

    [SerializeField] Image image;

    public void SetInfo(TutorialType _type)
    {
        // Returns without opening when the flag for this type is already 1.
        if (PlayerPrefs.GetInt(PLAYERPREFS_KEY_HEADER_TUTORIAL_TYPE + _type.DisplayName(), 0) == 1)
        {
            return;
        }
        string imagePath = string.Empty;

        if (CityDataManager.Language == Language.English)
        {
            imagePath = "_en";
        }

        image.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Tutorial/Tutorial_" + _type.DisplayName() + imagePath, string.Empty);
        image.SetNativeSize();
        // Set before Open, so that later calls skip this type.
        PlayerPrefs.SetInt(PLAYERPREFS_KEY_HEADER_TUTORIAL_TYPE + _type.DisplayName(), 1);
        Open();
    }
}

public static class TutorialTypeExt
{
    public static string DisplayName(this TutorialType _type)
    {
        string[] TutorialTypeName = {
            "Bed", 
            "Blacksmith",
            "Dojo",
            "Dungeon",
            "Fishing",
            "Lesson",
            "Mine",
            "Survival",
            "Wood",
            "Skip",
            "Resource",
            "Energy",
        };

        // The enum value is used as the index, so the order of names must follow the TutorialType
        // values.
        return TutorialTypeName[(int)_type];
    }
}
