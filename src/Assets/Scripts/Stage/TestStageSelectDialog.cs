using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// Test dialog that lists quest master rows in pages of ten on prebuilt icons and opens the quest
/// scene for the chosen row. Initialize must succeed first, because ClickArrow reads the list it
/// stores.
/// </summary>
public class TestStageSelectDialog : DialogPosition
{
    [SerializeField] TestStageSelectIcon[] iconPrefab;
    [SerializeField] GameObject cover;
    [SerializeField] GameObject retry;

    int num = 10;

    int cur = 0;

    List<MstQuestDto> list;

    public override void Initialize()
    {
        base.Initialize();

        // Without quest data, Initialize stops here and the list stays unset.
        if (CityDataManager.mstQuest == null) return;

        list = CityDataManager.mstQuest.list;
        
        // Gives each icon a reference back to this dialog so its click can reach ClickIcon.
        for (int i = 0; i < num; i++)
        {
            iconPrefab[i].tssd = this;
        }

        ClickArrow(0);

        // The retry button is shown only when the previous scene was the quest scene.
        retry.SetActive(MainManager.LastScene == Scene.Quest);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    /// <summary>
    /// Moves by _add pages and redraws. With 25 quests the last page is 2 and shows quests 20 to 24
    /// while icons 5 to 9 are hidden; with 30 quests it is also 2. A move past either end clamps
    /// cur and returns without redrawing.
    /// </summary>
    public void ClickArrow(int _add)
    {
        cur += _add;

        if (cur < 0)
        {
            cur = 0;
            return;
        }

        if (list.Count % num == 0)
        {
            if (cur > list.Count / num - 1)
            {
                cur = list.Count / num - 1;
                return;
            }
        }
        else
        {
            if (cur > list.Count / num)
            {
                cur = list.Count / num;
                return;
            }
        }

       
        for (int i = 0; i < num; i++)
        {
            if(list.Count > i + cur * num)
            {
                iconPrefab[i].gameObject.SetActive(true);

                iconPrefab[i].SetInfo(list[i + cur * num]);
            }
            else
            {
                iconPrefab[i].gameObject.SetActive(false);
            }
        }
    }

    public void ClickIcon(MstQuestDto _mqd)
    {
        // The cover is shown before the scene load begins.
        cover.SetActive(true);

        QuestManager.questDto = _mqd;
        
        MainManager.LoadScene(null, Scene.Quest);
    }

    public void Retry()
    {
        cover.SetActive(true);

        // Loads the quest scene again without setting QuestManager.questDto, so the quest chosen
        // last time is used.
        MainManager.LoadScene(null, Scene.Quest);
    }
}
