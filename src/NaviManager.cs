/*
 * Shows a navigator speech bubble that opens, displays a tip with the player's name filled in, and
 * closes again. NaviLoopAct checks every naviTime seconds while the main scene runs. It opens a
 * new tip through NaviInit only when the bubble is hidden, no fade is showing and closeFlag marks
 * the last tip as closed. Opening and closing animate the icon mask and the text area with iTween,
 * whose updates call NaviCharaImgAct and TextAreaImgAct. closeFlag and naviCount tell the running
 * coroutines when to stop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NaviManager : MonoBehaviour {
	public static NaviManager naviMg;

	public float naviTime;
	public float waitTime;

	public GameObject naviCharaObj;		//キャラアイコン
	public GameObject charaImgObj;		//キャラアイコンのマスク
	public GameObject textAreaObj;		//テキストエリア
	public GameObject maskObj;			//キャラアイコンの大きさ合わせようオブジェクト
	public Text naviCharaTxt;			//吹き出しの文章

	private Image naviCharaImg;			//キャラアイコンのイメージ画像
	private Image textAreaImg;			//テキストエリアのイメージ

	public bool closeFlag;				//ESC押し対応
	private int naviCount;				//表示した吹き出しの数

	private RectTransform maskTransform;


	private Vector2 maskSize;

	public Entity_TipsList entityTipsList;      //CSVデータを扱う1


	private void Awake() {
		naviMg = this;
		if (maskTransform == null) {
			maskTransform = maskObj.GetComponent<RectTransform>();
		}
		// The designed size is read before any tween shrinks the mask to zero, because every later
		// open and close animates towards maskSize.x.
		maskSize = maskTransform.sizeDelta;
		naviCharaObj.SetActive (false);
	}

	public void NaviLoopStart() {
		StartCoroutine (NaviLoopAct());
	}

	private IEnumerator NaviLoopAct() {
		while (Manager.mg.sceneId == SCENE_ID.MAIN) {
			if (!naviCharaObj.activeSelf && !Manager.mg.fadeImgObj.activeSelf && closeFlag) {
				NaviInit(0);
			}
			yield return new WaitForSeconds(naviTime);
		}
	}

	/// <summary>
	/// A nameChange of 1 shows the fixed tip in row 0, and any other value picks a random tip. The
	/// bubble is reset to zero size and empty text before the open animation starts.
	/// </summary>
	public void NaviInit(int nameChange) {
		if (naviCharaImg == null) {
			naviCharaImg = charaImgObj.GetComponent<Image>();
		}
		if (textAreaImg == null) {
			textAreaImg = textAreaObj.GetComponent<Image>();
		}

		closeFlag = false;
		maskTransform.sizeDelta = new Vector2(0, 0);
		textAreaImg.fillAmount = 0;
		naviCharaTxt.text = string.Empty;
		naviCharaObj.SetActive(true);
		textAreaObj.SetActive(true);
		naviCount++;
		StartCoroutine (NaviStart(nameChange));
	}

	private IEnumerator NaviStart(int nameChange) {
		float halfTime = naviTime / 2;
		int naviNum = naviCount;
		//キャラアイコンの開閉
		iTween.ValueTo(charaImgObj, iTween.Hash (
			"from", 0,
			"to", maskSize.x,
			"time", halfTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "NaviCharaImgAct",
			"onupdatetarget", this.gameObject));
		yield return new WaitForSeconds(halfTime);

		// If NaviClose ran during the wait, the opening stops here and the close animation is left
		// to run alone.
		if (closeFlag) {
			yield break;
		}

		//テキストエリアの開閉
		halfTime = halfTime / 2;
		iTween.ValueTo(textAreaObj, iTween.Hash (
			"from", 0,
			"to", 1,
			"time", halfTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "TextAreaImgAct",
			"onupdatetarget", this.gameObject));
		yield return new WaitForSeconds(halfTime);

		if (closeFlag) {
			yield break;
		}


		//吹き出しの文章
		int selNum;
		if (nameChange == 1) {
			selNum = 0;	//直ケツ用
		} else {
			// Unity's integer Random.Range excludes its maximum, so this picks rows 1 to Count-1
			// and never draws row 0 at random.
			selNum = Random.Range(1, entityTipsList.sheets [0].list.Count);
		}

		string changeText = entityTipsList.sheets [0].list [selNum].Text.Replace ("|NAME|", Manager.mg.playerName);
		naviCharaTxt.text = changeText;
		//キャラアイコンの画像
		Sprite loadImg = Resources.Load<Sprite> ("Images/navi_" + entityTipsList.sheets [0].list [selNum].ImageNum);
		naviCharaImg.sprite = loadImg;


		// With naviTime 2, the icon opens in 1 second and the text area in 0.5. The tip then stays
		// for 10 seconds, and the close receives a halfTime of 0.5.
		yield return new WaitForSeconds(naviTime * 5);

		// halfTime has already been halved twice here, and NaviCloseStart halves it once more.
		// A tip closed early and followed by a newer one is left to the newer tip's own close.
		if (naviNum == naviCount) {
			NaviClose(halfTime);
		}
	}


	public void NaviClose(float halfTime) {
		if (closeFlag) {
			return;
		}
		closeFlag = true;
		StartCoroutine (NaviCloseStart(halfTime));
	}

	/// <summary>
	/// Shrinks the text area over half of halfTime, then the icon over the same span, and hides
	/// both objects waitTime seconds after the icon tween starts. For example, a halfTime of 0.5
	/// gives each step 0.25 seconds.
	/// </summary>
	public IEnumerator NaviCloseStart(float halfTime) {
		//文章の初期化
		naviCharaTxt.text = string.Empty;
		//テキストエリアの開閉
		halfTime = halfTime / 2;
		iTween.ValueTo(textAreaObj, iTween.Hash (
			"from", 1,
			"to", 0,
			"time", halfTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "TextAreaImgAct",
			"onupdatetarget", this.gameObject));
		yield return new WaitForSeconds(halfTime);

		//キャラアイコンの開閉
		iTween.ValueTo(charaImgObj, iTween.Hash (
			"from", maskSize.x,
			"to", 0,
			"time", halfTime,
			"easetype", iTween.EaseType.linear,
			"onupdate", "NaviCharaImgAct",
			"onupdatetarget", this.gameObject));

		yield return new WaitForSeconds (waitTime);

		naviCharaObj.SetActive (false);
		textAreaObj.SetActive (false);

	}

	/// <summary>
	/// The mask is kept square, so its width and height follow the tweened value together.
	/// </summary>
	public void NaviCharaImgAct(float addNum) {
		maskTransform.sizeDelta = new Vector2 (addNum, addNum);
	}

	public void TextAreaImgAct(float addNum) {
		textAreaImg.fillAmount = addNum;
	}

}
