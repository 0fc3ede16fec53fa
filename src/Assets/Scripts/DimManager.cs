/*
 * Tints each colorable component on a GameObject with one color, and optionally its children, so a
 * whole display object can be dimmed, flashed and restored at once. SetColor and SetWhite each
 * look for a UI Text, Light, UI Image, RawImage, SpriteRenderer and Renderer material on the
 * transform and set the color of each one found. Both share orgColorDic, which records an object's
 * color the first time either method touches it. When overrideOriginalColor is off, later tints
 * multiply that recorded color, so SetWhite can act as the restore step after SetColor.
 */
using UnityEngine;
//SetColorという関数を使うと、表示オブジェクトの全体の色を一気に変えられる。
//常に影響を受けたいオブジェクトはincludeChildsにチェックを入れる。
//点滅のような使い方ができます。
public class DimManager : MonoBehaviour {
	/// <summary>
	/// When true, both methods recurse into the direct children, and through them the whole
	/// subtree, using this same component's settings and dictionary. SetColor filters which
	/// children it visits; SetWhite does not.
	/// </summary>
	public	bool				includeChilds;

	/// <summary>
	/// These component fields are overwritten by every lookup in SetColor and SetWhite, so they
	/// only hold the components of the most recent transform.
	/// </summary>
	private	UnityEngine.UI.Text		mText;
	private Light				mLight; 
	private	Material			mMat;
	private UnityEngine.UI.Image	mImage;
	private UnityEngine.UI.RawImage	mRawImage;
	private	SpriteRenderer		mSpriteRender;

	/// <summary>
	/// When true, the passed color replaces the current one. When false, it is multiplied
	/// component-wise with the recorded original; for example (0.5,0.5,0.5,1) × (1,0.8,0.6,1) gives
	/// (0.5,0.4,0.3,1).
	/// </summary>
	public	bool				overrideOriginalColor = true;
	/// <summary>
	/// Keyed by GameObject instance ID. An entry is added only when missing and is never updated or
	/// removed, so it keeps the color seen on first contact.
	/// </summary>
	private	System.Collections.Generic.Dictionary<int, Color> orgColorDic = new System.Collections.Generic.Dictionary<int, Color>();

	public void SetColor(Transform _transform, Color _color){
		Color newColor = Color.white;
		//=====テキスト=====
		mText = _transform.GetComponent<UnityEngine.UI.Text>();
		int id = _transform.gameObject.GetInstanceID();
		if( mText != null ){
			// Recording only when the key is absent keeps tints from compounding: two calls with
			// 0.5 grey still give 0.5 × original, not 0.25 × original.
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mText.color;
			}
			newColor	= mText.color;
			newColor	= overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
			mText.color	= newColor;
		}

		//=====ライト=====
		mLight = _transform.GetComponent<Light>();
		if( mLight != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mLight.color;
			}
			newColor = mLight.color;
			newColor = overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
			mLight.color = newColor;
		}

		//=====UIイメージ=====
		mImage = _transform.GetComponent<UnityEngine.UI.Image>();
		if( mImage != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mImage.color;
			}
			newColor = mImage.color;
			newColor = overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
			mImage.color = newColor;
		}

		//=====UIイメージ(RAW)=====
		mRawImage = _transform.GetComponent<UnityEngine.UI.RawImage>();
		if( mRawImage != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mRawImage.color;
			}
			newColor = mRawImage.color;
			newColor = overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
			mRawImage.color = newColor;
		}

		//=====スプライト=====
		mSpriteRender = _transform.GetComponent<SpriteRenderer>();
		if( mSpriteRender != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mSpriteRender.color;
			}
			newColor = mSpriteRender.color;
			newColor = overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
			mSpriteRender.color = newColor;
		}

		//=====マテリアル=====
		if( _transform.GetComponent<Renderer>() != null ){
			mMat = _transform.GetComponent<Renderer>().material;
			if( mMat != null ){
				if( !orgColorDic.ContainsKey(id) ){
					orgColorDic[ id ] = mMat.color;
				}
				newColor = mMat.color;
				newColor = overrideOriginalColor ? _color : (_color * orgColorDic[ id ]);
				mMat.color = newColor;
			}
		}
		// Any child carrying a MonsterDamage is skipped along with its whole subtree. A child with
		// a MonsterBase is also skipped while its isSkill is true. Every other child is tinted
		// recursively.
		if(includeChilds){
			for(int i = 0; i < _transform.childCount; i ++){
				Transform child = _transform.GetChild(i);
				MonsterBase battleUnitBase = child.GetComponent<MonsterBase>();
                MonsterDamage damageText = child.GetComponent<MonsterDamage>();
                if (battleUnitBase != null) { 
					// Unit実装の場合
					if (!battleUnitBase.isSkill && damageText == null) SetColor(child, _color);
                }
                else
                if (damageText == null) {
                    SetColor(child, _color);
                }

            }
		}
	}

	/// <summary>
	/// Runs the same component sweep as SetColor, using white as the color. With
	/// overrideOriginalColor on it sets pure white; with it off, white × original gives back the
	/// recorded original color.
	/// </summary>
	public void SetWhite(Transform _transform){
		Color newColor = Color.white;
		//=====テキスト=====
		mText = _transform.GetComponent<UnityEngine.UI.Text>();
		int id = _transform.gameObject.GetInstanceID();
		if( mText != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mText.color;
			}
			newColor	= mText.color;
			newColor	= overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
			mText.color	= newColor;
		}

		//=====ライト=====
		mLight = _transform.GetComponent<Light>();
		if( mLight != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mLight.color;
			}
			newColor = mLight.color;
			newColor = overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
			mLight.color = newColor;
		}

		//=====UIイメージ=====
		mImage = _transform.GetComponent<UnityEngine.UI.Image>();
		if( mImage != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mImage.color;
			}
			newColor = mImage.color;
			newColor = overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
			mImage.color = newColor;
		}

		//=====UIイメージ(RAW)=====
		mRawImage = _transform.GetComponent<UnityEngine.UI.RawImage>();
		if( mRawImage != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mRawImage.color;
			}
			newColor = mRawImage.color;
			newColor = overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
			mRawImage.color = newColor;
		}

		//=====スプライト=====
		mSpriteRender = _transform.GetComponent<SpriteRenderer>();
		if( mSpriteRender != null ){
			if( !orgColorDic.ContainsKey(id) ){
				orgColorDic[ id ] = mSpriteRender.color;
			}
			newColor = mSpriteRender.color;
			newColor = overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
			mSpriteRender.color = newColor;
		}

		//=====マテリアル=====
		if( _transform.GetComponent<Renderer>() != null ){
			mMat = _transform.GetComponent<Renderer>().material;
			if( mMat != null ){
				if( !orgColorDic.ContainsKey(id) ){
					orgColorDic[ id ] = mMat.color;
				}
				newColor = mMat.color;
				newColor = overrideOriginalColor ? Color.white : (Color.white * orgColorDic[ id ]);
				mMat.color = newColor;
			}
		}
		if(includeChilds){
			for(int i = 0; i < _transform.childCount; i ++){
				Transform child = _transform.GetChild(i);
				// Every child is visited here, including MonsterDamage holders and units in a
				// skill.
				SetWhite(child);
			}
		}
	}
}
