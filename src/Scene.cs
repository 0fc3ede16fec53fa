/// <summary>ビルドに含まれるシーン。ToString()がシーン名</summary>
public enum Scene
{
	Title,
	City,
	Quest,
	Extra,
	Survival,
	Hor,
	Pvp,
}
