using System;

[Serializable]
public class PvpUserJo : CommonJoExtentions	{

	public int		rank;
	public int		point;
}
