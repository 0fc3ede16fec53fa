using System;
using System.Collections.Generic;

[Serializable]
public class MstQuestEnemy : CommonJoExtentions
{
    public List<MstQuestEnemyDto> list;
}
