using System;
using System.Collections.Generic;

[Serializable]
public class HstPvpDto : INodeData {

	public int		win;
	public int		enemyLevel;
	public string	enemyName;
	public int		enemyRank;
	public string	playerDeck;
	public string	enemyDeck;
	public DateTime	insertDatetime;
	public DateTime	now;

    public int Type { get { return 0; } }
    public int GetId { get { return 0; } }
    public int GetVolume { get { return 0; } }
    public int GetStatus { get { return win; } }
	
}

public class HstPvpJo : CommonJoExtentions	{

	public List<HstPvpDto> hstPvpDtoList;
}
