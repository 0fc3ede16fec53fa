/// <summary>MainManagerのシーン読み込みの進捗と完了を受け取る</summary>
public interface ISceneLoadEvent
{
	/// <summary>
	/// Receives the loading progress; the end of loading is reported through OnComplete.
	/// </summary>
	void OnProgress(float progress);
	void OnComplete();
}
