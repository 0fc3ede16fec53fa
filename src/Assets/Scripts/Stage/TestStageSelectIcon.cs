/*
 * One quest icon: shows a quest's id, name and difficulty on three lines and passes that quest to
 * its dialog when clicked. tssd is set by TestStageSelectDialog.Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestStageSelectIcon : MonoBehaviour
{
    [SerializeField] Text info;

    [HideInInspector]
    public TestStageSelectDialog tssd;

    MstQuestDto mqd;

    public void SetInfo(MstQuestDto _mqd)
    {
        mqd = _mqd;

        info.text = "ID:" + mqd.id
                  + "\nName:" + mqd.name
                  + "\nDifficulty:" + mqd.difficulty;
    }

    public void OnCklick()
    {
        tssd.ClickIcon(mqd);
    }
}
