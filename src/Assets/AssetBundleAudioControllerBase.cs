using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// 効果音 / BGM の再生の土台：ミュートの設定 (端末に保存) と、再生に使う AudioSource
	/// </summary>
	public class AssetBundleAudioControllerBase : MonoBehaviour
	{
		const string MuteSeKey = "AssetBundleAudioControllerBase.MuteSe";
		const string MuteBgmKey = "AssetBundleAudioControllerBase.MuteBgm";

		/// <summary>今有効なもの (ミュートにしたとき鳴っている音を止めるため)</summary>
		private static readonly List<AssetBundleAudioControllerBase> enabledList = new List<AssetBundleAudioControllerBase>();

		/// <summary>BGM なら true、効果音なら false</summary>
		[SerializeField]
		protected bool _bgm = false;

		private AudioSource _audioSource;

		public static bool MuteSe
		{
			get { return PlayerPrefs.GetInt(MuteSeKey, 0) == 1; }
			set
			{
				PlayerPrefs.SetInt(MuteSeKey, value ? 1 : 0);
				PlayerPrefs.Save();
				if (value) StopAll(false);
			}
		}

		public static bool MuteBgm
		{
			get { return PlayerPrefs.GetInt(MuteBgmKey, 0) == 1; }
			set
			{
				PlayerPrefs.SetInt(MuteBgmKey, value ? 1 : 0);
				PlayerPrefs.Save();
				if (value) StopAll(true);
			}
		}

		private static void StopAll(bool bgm)
		{
			for (int i = 0, max = enabledList.Count; i < max; i++)
			{
				if (enabledList[i]._bgm == bgm) enabledList[i].StopClip();
			}
		}

		/// <summary>この音の種類 (BGM / 効果音) がミュートか</summary>
		protected bool IsMute
		{
			get { return _bgm ? MuteBgm : MuteSe; }
		}

		protected virtual void OnEnable()
		{
			enabledList.Add(this);
		}

		protected virtual void OnDisable()
		{
			enabledList.Remove(this);
		}

		/// <summary>clip を鳴らす (BGM はくり返す)。ミュートなら鳴らさない</summary>
		protected void PlayClip(AudioClip clip)
		{
			if (clip == null || IsMute) return;
			if (_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>();
				if (_audioSource == null) _audioSource = gameObject.AddComponent<AudioSource>();
			}
			_audioSource.clip = clip;
			_audioSource.loop = _bgm;
			_audioSource.Play();
		}

		protected void StopClip()
		{
			if (_audioSource != null) _audioSource.Stop();
		}
	}
}
