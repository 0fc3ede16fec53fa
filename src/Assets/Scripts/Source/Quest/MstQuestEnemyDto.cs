using System;

[Serializable]
public class MstQuestEnemyDto : CommonJoExtentions
{
    public int questId;

    public int order;

    public int enemyId;

    public int bossFlag;

    public int enemyLevel;

    public int rare;

    public int currentClass;

    // 出現順（order）でソート
    public static int Compare(MstQuestEnemyDto a, MstQuestEnemyDto b)
    {
        // This is a comparison for List.Sort. Equal order returns 0, and List.Sort is unstable, so
        // enemies with the same order may swap places.
        if (a.order < b.order)
        {
            return -1;
        }

        if (a.order > b.order)
        {
            return 1;
        }

        return 0;
    }
}
