using UnityEngine;

/// <summary>
/// ダウンロードしたアセットバンドル (se / bgm) の音 _assetName を鳴らす
/// </summary>
public class AssetBundleAudioController : JALNEDOR.AssetBundleAudioControllerBase
{
	/// <summary>音のアセット名 (Resources.Load で探す名前)</summary>
	[SerializeField]
	private string _assetName = string.Empty;

	public void Play()
	{
		if (IsMute || string.IsNullOrEmpty(_assetName)) return;
		PlayClip(Resources.Load<AudioClip>(_assetName, string.Empty));
	}

	public void Stop()
	{
		StopClip();
	}
}
