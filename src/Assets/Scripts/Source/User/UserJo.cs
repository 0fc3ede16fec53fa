using System;
using System.Collections.Generic;

[Serializable]
public class UserJo : CommonJoExtentions
{
    public List<MstUserDto> mstUserDtoList;
}
