using System;
using System.Collections.Generic;

[Serializable]
public class MstEnemy : CommonJoExtentions
{
    public List<MstEnemyDto> list;
}
