using UnityEngine;
using System.Collections.Generic;

public class UserDto {

	public UserDto() {}

	/// <summary>
	/// mst_userのデータ
	/// </summary>
	/// <value>The mst user dto list.</value>
	public List<MstUserDto> MstUserDtoList { get; set; }

	/// <summary>
	/// tbl_userのデータ
	/// </summary>
	/// <value>The tbl user dto.</value>
	public TblUserDto TblUserDto { get; set; }

	/// <summary>
	/// 現在のレベルでの最大値について記録したものに直接アクセス
	/// </summary>
	/// <value>The current mst user dto.</value>
	public MstUserDto CurrentMstUserDto
	{
		get 
		{
			// Levels start at 1, so level 3 reads entry 2. Level 0 or a level above the list count
			// throws.
			int idx = this.TblUserDto.level - 1;
			return MstUserDtoList[idx];
		}
	}

	/// <summary>
	/// 現在の経験値量
	/// </summary>
	/// <value>The current exp.</value>
	public int CurrentExp
	{
		get 
		{
			return this.TblUserDto.exp; 
		}
	}

	/// <summary>
	/// 次の経験値量
	/// 次がなかった場合は現在のものが返る
	/// </summary>
	/// <value>The next exp.</value>
	public int NextExp
	{
		get 
		{
			// The next level's entry sits at index level. At the top level it falls back to the
			// current entry, which makes NextExp equal LastExp.
			int idx = this.TblUserDto.level;
			return ((MstUserDtoList.Count > idx) ? MstUserDtoList[idx] : CurrentMstUserDto).exp;
		}
	}

	/// <summary>
	/// 1つ下のレベルでの経験値量
	/// </summary>
	/// <value>The last exp.</value>
	public int LastExp
	{
		get 
		{
			return CurrentMstUserDto.exp;
		}
	}

	/// <summary>
	/// 経験値ゲージの割合。滑らかに動くように少数で返す
	/// </summary>
	/// <value>The exp rate.</value>
	public float ExpRate
	{
		get 
		{
			int next = this.NextExp - this.LastExp;
			int current = this.CurrentExp - this.LastExp;

			// At the top level next is 0, and returning 0 avoids dividing by zero. Example: last
			// 100, next 200, exp 150 gives 50 / 100 = 0.5.
			if ((next == 0) || (current == 0)) 
			{
				return 0;
			}
			return current / ((float)next);
		}
	}

	/// <summary>
	/// ライフゲージの割合
	/// </summary>
	/// <value>The life rate.</value>
	public float LifeRate
	{
		get 
		{
			// The cast keeps the result fractional; life 30 of 60 gives 0.5.
			return this.TblUserDto.life / ((float)this.CurrentMstUserDto.life);
		}
	}
}
