/*
 * Animates a menu opening and closing through one progress value, alpha, which moves between 0 and
 * 1 over time seconds. Update initialises once, then steps alpha toward 1 while openFlag is set
 * and toward 0 otherwise. SetAlphaAndPos turns alpha, through per-element curves, into colour
 * alpha, position, scale and background collision size. Open and Close only flip openFlag and
 * store it in PlayerPrefs, and the following frames perform the motion. A notice badge fades
 * opposite to the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuAnimation : MonoBehaviour {

	/// <summary>
	/// One animated element. from is its closed position, while to and scale are captured from the
	/// laid-out target at init and form its open pose.
	/// </summary>
	[Serializable]
	public class AnimationComponent {
		public RectTransform target;
		public Image image;
		public Image imageSub;
		public Text text;
		public Text textSub;
		public AnimationCurve posCurve;
		public AnimationCurve sclXCurve;
		public AnimationCurve sclYCurve;
		public Vector2 from;
		[HideInInspector]
		public Vector2 to;
		[HideInInspector]
		public Vector3 scale;
		/// <summary>
		/// When set, Open activates the target and it is deactivated once closing finishes.
		/// </summary>
		public bool	activeChange = true;
		/// <summary>
		/// When set, position is the posCurve value times to, so curve 0 puts the target at
		/// anchored position zero. Otherwise position interpolates from from to to.
		/// </summary>
		public bool	nonPreviousPosChange	= true;
	};

	/// <summary>
	/// A collision rect whose size is offset by minus the target's width or height, scaled by 1 -
	/// alpha. With a 200-wide target, alpha 0.25 gives -150 and alpha 1 gives 0.
	/// </summary>
	[Serializable]
	public class BackgroundCollision {
		public AnimationCurve curve;
		public RectTransform  target;
		public RectTransform  collision;
		public bool						horizontal = true;
	}

	[SerializeField]
	private Image								notice;

	[SerializeField]
	private Text								count;

	/// <summary>
	/// Seconds for a full transition. Each frame moves alpha by deltaTime / time, so 0.5 s at 60
	/// fps takes about 30 frames.
	/// </summary>
	[SerializeField]
	private float 							time;

	[SerializeField]
	private List<AnimationComponent>	animationComponentList	= new List<AnimationComponent>();

	[SerializeField]
	private List<BackgroundCollision>	backgroundCollisionList = new List<BackgroundCollision>();

	[SerializeField]
	private Image	menu;

	private Vector3 pos;

	private float	alpha	= 1.0f;

	/// <summary>
	/// Serialized, but InitSetting overwrites it from PlayerPrefs and defaults to open.
	/// </summary>
	[SerializeField]
	private bool openFlag;

	private bool	init;

	void InitSetting() {
		if (init) return;
		init = true;

		openFlag = false;

		for (int i = 0, len = animationComponentList.Count; i < len; i++) {
			if (animationComponentList[i] == null || animationComponentList[i].target == null) continue;

			// Captures the designed pose before SetInitSprite moves the targets to from. Reversing
			// these steps would record the closed position as the open one.
			animationComponentList[i].to = animationComponentList[i].target.anchoredPosition;
			animationComponentList[i].scale = animationComponentList[i].target.localScale;
		}

		for (int i = 0, len = backgroundCollisionList.Count; i < len; i++) {
			if (backgroundCollisionList[i] == null || backgroundCollisionList[i].target == null ||  backgroundCollisionList[i].collision == null) continue;

			if (backgroundCollisionList[i].horizontal) {
				backgroundCollisionList[i].collision.sizeDelta = new Vector2(	-backgroundCollisionList[i].target.sizeDelta.x,
																							backgroundCollisionList[i].collision.sizeDelta.y);
			} else {
				backgroundCollisionList[i].collision.sizeDelta = new Vector2(	backgroundCollisionList[i].collision.sizeDelta.x,
																							-backgroundCollisionList[i].target.sizeDelta.y);
			}
		}

		// Resets to the fully closed state with alpha 0. If the stored flag says open, Open
		// re-activates the targets and Update fades them in from there.
		SetInitSprite();

		openFlag	= PlayerPrefs.GetInt("MenuAnimationOpen", 1) == 1;
		if (openFlag)
		{
			Open();
		}
		
		MenuSpriteUpdate();
	}

	void Update()
	{		
		InitSetting();
		if (openFlag) {
			UpdateSpriteOpen();
		} else {
			UpdateSpriteClose();
		}

		SetNotice(alpha);
	}
	
	void UpdateSpriteOpen()
	{
		// Runs only while unfinished, so a settled menu stops writing layout every frame. alpha is
		// clamped so the last frame lands exactly on the curves' end values.
		if (alpha < 1.0f) {
			alpha += Time.deltaTime / time;
			if (alpha >= 1.0f) alpha = 1.0f;

			SetAlphaAndPos();
		}
	}

	void UpdateSpriteClose()
	{
		if (alpha > 0.0f) {
			alpha -= Time.deltaTime / time;
			// Reaching 0 resets positions, colours and active state, and SetAlphaAndPos then still
			// applies the curve values at 0.
			if (alpha <= 0.0f) {
				SetInitSprite();
			}

			SetAlphaAndPos();
		}
	}

	/// <summary>
	/// alpha と 座標を設定
	/// </summary>
	void SetAlphaAndPos()
	{
		// This local time shadows the field and holds each curve's output.
		float time = 0.0f;
		Vector3 sclVec;

		int nonPreviousPosChangeCount = 0;

		for (int i = 0, len = animationComponentList.Count; i < len; i++) {
			if (animationComponentList[i] == null) continue;

			// The posCurve value drives both colour alpha and position, so one curve controls fade
			// and motion together.
			time = animationComponentList[i].posCurve.Evaluate(alpha);

			if (animationComponentList[i].image != null) {
				animationComponentList[i].image.color = GetColor(animationComponentList[i].image.color, time);
			}
			if (animationComponentList[i].imageSub != null) {
				animationComponentList[i].imageSub.color = GetColor(animationComponentList[i].imageSub.color, time);
			}
			if (animationComponentList[i].text != null) {
				animationComponentList[i].text.color = GetColor(animationComponentList[i].text.color, time);
			}
			if (animationComponentList[i].textSub != null) {
				animationComponentList[i].textSub.color = GetColor(animationComponentList[i].textSub.color, time);
			}

			if (animationComponentList[i].nonPreviousPosChange) {
				if (animationComponentList[i].target != null) {
					animationComponentList[i].target.anchoredPosition = time * animationComponentList[i].to;
					nonPreviousPosChangeCount++;
				}
			} else {
				if (animationComponentList[i].target != null) {
					animationComponentList[i].target.anchoredPosition = animationComponentList[i].from + time * (animationComponentList[i].to - animationComponentList[i].from);
				}
			}

			if (animationComponentList[i].target != null) {
				// Curve values add to the captured scale, so a value of 0 keeps the original size;
				// z is preserved.
				sclVec.x = animationComponentList[i].scale.x + animationComponentList[i].sclXCurve.Evaluate(alpha);
				sclVec.y = animationComponentList[i].scale.y + animationComponentList[i].sclYCurve.Evaluate(alpha);
				sclVec.z = animationComponentList[i].target.localScale.z;
				animationComponentList[i].target.localScale = sclVec;
			}
		}

		for (int i = 0, len = backgroundCollisionList.Count; i < len; i++) {
			if (backgroundCollisionList[i] == null || backgroundCollisionList[i].target == null ||  backgroundCollisionList[i].collision == null) continue;

			time = backgroundCollisionList[i].curve.Evaluate(alpha);

			if (backgroundCollisionList[i].horizontal) {
				backgroundCollisionList[i].collision.sizeDelta = new Vector2(	-backgroundCollisionList[i].target.sizeDelta.x * (1f - alpha),
																							backgroundCollisionList[i].collision.sizeDelta.y);
			} else {
				backgroundCollisionList[i].collision.sizeDelta = new Vector2(	backgroundCollisionList[i].collision.sizeDelta.x,
																							-backgroundCollisionList[i].target.sizeDelta.y * (1f - alpha));
			}
		}
	}

	/// <summary>
	/// お知らせを表示
	/// </summary>
	private void SetNotice(float alpha)
	{
		if (notice != null && count != null) {
			int noticeCount = UINotice.CountAll;
			// The badge appears only when there is at least one notice. It fades in as the menu
			// closes, since its alpha is 1 - menu alpha.
			this.notice.gameObject.SetActive(noticeCount > 0);
			this.count.gameObject.SetActive(noticeCount > 0);
			if (noticeCount > 0) {
				this.notice.color = GetColor(this.notice.color, 1.0f - alpha);
				this.count.color = GetColor(this.count.color, 1.0f - alpha);
				this.count.text = noticeCount.ToString();
			}
		}
	}

	/// <summary>
	/// color を取得.<br />
	/// </summary>
	/// <param name="color"></param>
	/// <param name="alpha"></param>
	/// <returns></returns>
	private Color GetColor(Color color, float alpha)
	{
		// Keeps RGB and replaces only alpha.
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// メニューボタンが押された時の処理
	/// </summary>
	public void OnClick()
	{
		if (!openFlag) {
			Open();
		} else {
			Close();
		}
		
		// The button sprite switches at once, not with the animation.
		MenuSpriteUpdate();
	}

	public void Open()
	{
		PlayerPrefs.SetInt("MenuAnimationOpen", 1);
		openFlag	= true;

		for (int i = 0, len = animationComponentList.Count; i < len; i++) {
			if (animationComponentList[i] == null) continue;

			if (animationComponentList[i].activeChange && animationComponentList[i].target != null) {
				// Targets are activated at once so they stay visible while fading in. Close leaves
				// them active until alpha reaches 0.
				animationComponentList[i].target.gameObject.SetActive(true);
			}
		}
	}

	public void Close()
	{
		PlayerPrefs.SetInt("MenuAnimationOpen", 0);
		openFlag	= false;
	}

	/// <summary>
	/// 初期状態のスプライトを設定
	/// </summary>
	void SetInitSprite()
	{
		alpha = 0.0f;

		for (int i = 0, len = animationComponentList.Count; i < len; i++) {
			if (animationComponentList[i] == null) continue;

			if (animationComponentList[i].target != null) animationComponentList[i].target.anchoredPosition = animationComponentList[i].from;
			if (animationComponentList[i].activeChange && animationComponentList[i].target != null) {
				animationComponentList[i].target.gameObject.SetActive(false);
			}
			if (animationComponentList[i].image != null) animationComponentList[i].image.color = GetColor(animationComponentList[i].image.color, 0);
			if (animationComponentList[i].imageSub != null) animationComponentList[i].imageSub.color = GetColor(animationComponentList[i].imageSub.color, 0);
			if (animationComponentList[i].text != null) animationComponentList[i].text.color = GetColor(animationComponentList[i].text.color, 0);
			if (animationComponentList[i].textSub != null) animationComponentList[i].textSub.color = GetColor(animationComponentList[i].textSub.color, 0);
		}
	}

	private void MenuSpriteUpdate()
	{
		// Unity's bool conversion is false for a missing or destroyed Image.
		if (menu) {
			if (openFlag) {
				menu.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_menu_2", string.Empty);
			} else {
				menu.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_menu", string.Empty);
			}
		}
	}
}
