/*
 * Runs the opening sequence from the Entity_OpSet asset. EventInit waits for the fade to hide.
 * EventLoad then spawns the row's layered images and splits its text into '#' pages, which
 * TextRead types out. Taps arrive at NextStepBtn: a finished page moves on to the next page. A
 * finished row either shows choice buttons, follows nextID, or ends the opening by saving OpFlag
 * and fading to the main scene. A choice adds the row's four deltas to mainParam, clamps them,
 * animates the gauges and counts a day before the chosen row loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpEdManager : MonoBehaviour {
	public static OpEdManager oeMg;

	private Manager manager;

	public int eventIdListNum;       //セットするイベント数

	public int eventNow;           //今のイベント
	public int groupNow;           //現在のイベントグループ
	public int mainParamMax;       //param上限
	/// <summary>
	/// EventSelectAct writes indices 0 to 3, so this array needs at least four entries. Awake also
	/// reads paramObj and paramColorObj for every entry of it.
	/// </summary>
	public int[] mainParam;        //param値
	public int totalDay;           //プレイした日数
	public int eventNum;           //イベント呼び出し時に使うNum
	public int eventLog;           //起こったイベントID
	/// <summary>
	/// Holds the sheet row index for each choice button, filled by SelectBtnInst. An entry is -1
	/// where no row has the listed eventID.
	/// </summary>
	public int[] selBtnDataNum;    //選択ボタンのnum番号
	public int endingId;           //呼ばれたEnding番号
	public int groupCheckNum;      //次に始まるグループ番号
	public int resultEndNow;       //結末ID
	public float rplTimeNum;       //ボタンエフェクトのスピード
	public float rplsizeNum;       //ボタンPoint最大時のエフェクト限度値

	//param
	public GameObject[] paramObj;          //パラメータ横棒のオブジェクト
	public GameObject[] paramColorObj;     //パラメータ横棒のカラーオブジェクト
	//イベント関連
	public GameObject eventImgObj;         //イベントインスタオブジェ
	public GameObject selectButton;        //現在のボタン個数を格納
	//description
	public GameObject opImgParentObj;
	//select
	public GameObject selBtnParentObj;        //選択ボタンの親オブジェクト
	//tap
	public GameObject tapAreaObj;             //テキスト送り用ボタンオブジェ
	public GameObject tapSkipObj;             //テキスト送りSKIP用ボタンオブジェ
	//煙
	public GameObject smokeObj;
	public GameObject smokeParentObj;

	public string[] eveImgWord;               //画像文字列分割用配列
	public string[] eveSelectID;              //選択肢の次にくるイベントIDを格納
	public string[] eveSelectWord;            //選択肢のテキストを格納

	public Text messageText;		//会話フレームの表示文字列（表面）
	public Text messageTextBack;	//会話フレームの表示文字列（裏面）
	private Text resultText;			//リザルト文字列（表面）
	private Text resultTextBack;		//リザルト文字列（裏面）
	public Text nameText;			//会話フレーム名前（表面）
	public Text nameTextBack;		//会話フレーム名前（裏面）
	public Text totalDayText;		//プレイした日数
	GameObject mainText;			//会話フレームオブジェクト
	SpriteRenderer sp;

	public float resultWait;		//リザルト画面までの待機時間

	public string[] splitText;		//会話文章分割用配列
	public int splitCount;			//分割数
	public int pageCount;			//何ページ目か

	public bool screenTap;
	public bool textEnd;			//テキストが終わったか
	public bool eventEnd;			//処理が終わったか
	public bool lvupFlag;			//レベルアップしたか
	public bool selectFlag;			//ボタン押したか
	public bool resultFlag;			//結果画面移行に使用（バッドエンド）

	//リプレイ用ボタン
	public GameObject reviweButton;
	public GameObject reviweButtonBonus;

	private Image[] paramObjImg;			//初期値のGauge画像
	private Image[] paramColObjImg;		//初期値のCol色Gauge画像

	public RippleTimer[] rpTimer;		//selectボタンエフェクトの制御用1
	public UIRipple[] rpUi;				//selectボタンエフェクトの制御用2
	//描画イベント用一時記録
	public List<int> setEventIdList = new List<int>();

	private int textCount = -1;
	public Entity_OpSet entityOpSet;


	private void Awake() {
		oeMg = this;
		paramObjImg = new Image[mainParam.Length];
		paramColObjImg = new Image[mainParam.Length];
		for (int i = 0; i < mainParam.Length; i++) {
			paramObjImg [i] = paramObj [i].GetComponent<Image> ();
			paramColObjImg [i] = paramColorObj [i].GetComponent<Image> ();
		}
	}


	public void EventInit() {
		Manager.mg.ObjectDestroy ("EventImg");
		resultFlag = false;
		messageText.text = string.Empty;
		messageTextBack.text = string.Empty;
		nameText.text = string.Empty;
		nameTextBack.text = string.Empty;

		StartCoroutine (EventStartWait());
	}

	/// <summary>
	/// Checks again on each frame until the fade overlay is hidden, so the first page is not typed
	/// underneath it.
	/// </summary>
	private IEnumerator EventStartWait() {
		while (Manager.mg.fadeImgObj.activeSelf) {
			yield return new WaitForSeconds(0f);
		}
		EventStart ();
	}


	public void EventStart() {
		eventNow = 0;
		EventLoad ();

	}



	/// <summary>
	/// Loads row eventNow of sheet 0. The old images are removed before the new ones spawn, and
	/// "|NAME|" becomes the player's name. A charName of the literal text "null" puts the player's
	/// name in the name frame. Clearing selectFlag lets a finished row be acted on again.
	/// </summary>
	private void EventLoad() {

		selectFlag = false;
		Entity_OpSet.Param eventNowSet = entityOpSet.sheets[0].list[eventNow];

		string imgWord = eventNowSet.imgName;
		eveImgWord = imgWord.Split ('|');	//イベント画像分割

		Manager.mg.ObjectDestroy ("EventImg");

		EventImgInst ();

		string setText = eventNowSet.text.Replace ("|NAME|", Manager.mg.playerName);

		splitText = setText.Split ('#');			//テキスト分割
		splitCount = eventNowSet.text.Split ('#').Length;		//分割数

		//名前の有無
		if (eventNowSet.charName == "null") {
			nameText.text = Manager.mg.playerName;
			nameTextBack.text = nameText.text;
		} else {
			nameText.text = eventNowSet.charName;
			nameTextBack.text = nameText.text;
		}

		StartCoroutine ("TextRead");
	}


	//イベント子描画
	private void EventImgInst() {
		// Spawns one object per '|' piece of imgName. A sortingOrder of imgNum + 1 draws later
		// pieces over earlier ones. Only the first piece is moved to (0, 1.2); the others keep the
		// prefab's position.
		for (int imgNum = 0; imgNum < eveImgWord.Length; imgNum++) {
			//イメージプレハブ呼び出し
			GameObject imgObj = Instantiate (EventManager.evMg.eventImgObj);
			//親オブジェクトの子オブジェクトとして配置
			imgObj.transform.SetParent (opImgParentObj.transform, true);
			//文字列から画像配置
			Sprite imgSpr = Resources.Load<Sprite> ("Images/" + eveImgWord [imgNum]);
			SpriteRenderer imgObjSpr = imgObj.GetComponent<SpriteRenderer> ();
			imgObjSpr.sprite = imgSpr;
			//重ね順
			imgObjSpr.sortingOrder = imgNum + 1;

			imgObj.transform.localScale = new Vector2 (2f, 2f);

			//上下調整
			if (imgNum == 0) {
				imgObj.transform.position = new Vector2 (0f, 1.2f);
			}
		}	
	}


	/// <summary>
	/// Grows textCount by one on each frame and shows that many characters of page pageCount.
	/// Because textCount starts at -1, a five-letter page goes from the empty string to the full
	/// text in six steps. After the last page it sets eventEnd and rewinds pageCount to 0;
	/// otherwise textEnd marks a page boundary. Both flags are false while a page types, so taps at
	/// that point do nothing.
	/// </summary>
	IEnumerator TextRead() {
		textEnd = false;
		eventEnd = false;

		//Skipボタン表示
		tapSkipObj.SetActive(true);

		//配置する画像の文字数分繰り返すループ(画像群)
		while (splitText[pageCount].Length > textCount) {
			textCount++;
			messageText.text = splitText[pageCount].Substring(0, textCount);
			messageTextBack.text = messageText.text;
			yield return new WaitForSeconds(0f);
		}

		//Skipボタン非表示
		tapSkipObj.SetActive(false);
		yield return new WaitForSeconds(.1F);
		textCount = -1;
		pageCount++;

		//イベント文章終わり...
		if (pageCount >= splitCount) {
			eventEnd = true;
			pageCount = 0;
		} else {
			textEnd = true;
		}

		tapAreaObj.SetActive (true);         //開始直後にイベントが進まないための処理
	} 


	//スキップ用
	public void SkipBtn() {
		// Sets textCount one short of the page length, so the next loop step shows the whole page
		// and ends the loop. For example, on a 10-character page it becomes 9, the loop raises it
		// to 10 and all 10 characters print.
		textCount = splitText [pageCount].Length - 1;
		tapSkipObj.SetActive (false);
	}




	private void TextReadSkip(int page) {
		messageText.text = splitText[page];		//カウント分の文字列
		pageCount++;
		textCount = -1;
		textEnd = true;
	}


	private void TextNext() {
		screenTap = false;

		//ページ番号有無に応じて返還
		if (pageCount < splitCount) {
			StartCoroutine ("TextRead");
		}
	}


	//skipボタンか会話フレームをタップした時呼び出し
	public void NextStepBtn() {
		// A tap on a finished page that is not the last starts the next one.
		if (textEnd) {
			tapAreaObj.SetActive (false);
			TextNext ();
			return;
		}
		StartCoroutine (NextStepStart ());
	}

	/// <summary>
	/// Acts only on a finished row with no choices showing and no result pending. The checks go in
	/// order. A selectID other than the literal "null" builds choice buttons. Otherwise a positive
	/// nextID jumps to that row. Otherwise the opening ends: OpFlag is saved through PlayerPrefsX
	/// the first time only, then the scene fades to SCENE_ID.MAIN.
	/// </summary>
	private IEnumerator NextStepStart() {
		float tweenTime = 0.5f;
		float halfTime = tweenTime * 0.5f;

		if (eventEnd && !selectFlag && !resultFlag) {			      //文章が読み終わっていたら

			if (eventEnd && entityOpSet.sheets [0].list [eventNow].selectID != "null") {
				//一度入った選択ボタンはくっつく。次に入っても戻らない
				SelectBtnInst ();
				tapAreaObj.SetActive (false); 		//なくす
				yield break;
			}

			if (0 < entityOpSet.sheets [0].list [eventNow].nextID) {
				EventNext ();   //次のイベントへ
				tapAreaObj.SetActive (false);
				yield break;
			}

			tapAreaObj.SetActive (false); 		//なくす

			if (!Manager.mg.OpFlag) {
				Manager.mg.OpFlag = true;
				PlayerPrefsX.SetBool("OpFlag", Manager.mg.OpFlag);
				PlayerPrefs.Save ();
			}

			Manager.mg.FadeStart (SCENE_ID.MAIN);

		}
	}


	//選択ボタン生成
	private void SelectBtnInst() {
		// Reads row eventNow of sheet groupNow. selectID and selectText split in parallel, so
		// selectText needs at least as many pieces as selectID. Each id is compared as text with
		// every row's eventID. selNum is copied on each pass so that each button's callback keeps
		// its own index. Setting selectFlag stops NextStepStart from building the buttons again.
		List<Entity_OpSet.Param> rows = entityOpSet.sheets [groupNow].list;
		eveSelectID = rows [eventNow].selectID.Split ('|');
		eveSelectWord = rows [eventNow].selectText.Split ('|');
		selBtnDataNum = new int[eveSelectID.Length];
		for (int i = 0; i < eveSelectID.Length; i++) {
			int selNum = i;
			selBtnDataNum [i] = rows.FindIndex (p => p.eventID.ToString () == eveSelectID [selNum]);
			EventManager.SelectBtnMake (selectButton, selBtnParentObj, i, eveSelectWord [i], () => EventSelectButton (selNum));
		}
		selectFlag = true;
	}


	//煙
	private void SmokeInst(float time) {
		// Moves a new smoke object to its x mirrored about zero over time seconds and destroys it
		// as the move ends. For example, it starts at x 3 and ends at -3.
		GameObject smokeInst = Instantiate (smokeObj);
		smokeInst.transform.SetParent(smokeParentObj.transform, true);
		iTween.MoveTo(smokeInst, iTween.Hash(
			"x", smokeInst.transform.position.x * -1,
			"time", time,
			"easetype", iTween.EaseType.linear));
		Destroy (smokeInst, time);
	}



	//選択肢イベント
	public void EventSelectButton(int selNum) {
		// Clears the choice buttons and stops every ripple, restoring the base rate and size that
		// SelectBtn.TriggerDown changed. Then it moves eventNow to the row stored for the chosen
		// button.
		Manager.mg.ObjectDestroy("SelectButton");
		for (int j = 0; j < rpTimer.Length; j++) {
			rpTimer [j].enabled = false;
			rpTimer[j].Rate = rplTimeNum;
			rpUi[j].MaxSize = rplsizeNum;
		}

		eventNow = selBtnDataNum[selNum];       

		EventSelectEnd ();
	}




	private void EventSelectEnd() {
		StartCoroutine (EventSelectAct());
	}

	private IEnumerator EventSelectAct() {
		float nextTime = 0.5f;
		// Adds the chosen row's param0 to param3 to mainParam and clamps each value to the range 0
		// to mainParamMax. Touching either bound sets resultFlag. With mainParamMax 100, 95 + 10
		// becomes 100 and 3 - 5 becomes 0, and each of these raises the flag.
		Entity_OpSet.Param eventNowSet = entityOpSet.sheets[groupNow].list[eventNow];

		//アニメの値を出す為
		int[] paramBefore = new int[mainParam.Length];
		for (var k = 0; k < mainParam.Length; k++) {
			paramBefore [k] = mainParam [k];
		}
		mainParam [0] += eventNowSet.param0;
		mainParam [1] += eventNowSet.param1;
		mainParam [2] += eventNowSet.param2;
		mainParam [3] += eventNowSet.param3;

		//パラメータ計算後の処理
		for (var k = 0; k < mainParam.Length; k++) {
			if (mainParam [k] >= mainParamMax) {
				mainParam [k] = mainParamMax;
				resultFlag = true;
			}
			if (mainParam [k] <= 0) {
				mainParam [k] = 0;
				resultFlag = true;
			}
		}

		//パラメータ変動を繁栄させる為 
		for (var k = 0; k < mainParam.Length; k++) {
			// A rise paints the colour bar green at the new level at once and tweens the main
			// gauge upward. A fall drops the main gauge at once and tweens the red colour bar
			// downward. GaugeAct on the bar receives raw values, not fractions.
			if (mainParam [k] > paramBefore [k]) {
				paramColObjImg [k].color = new Color (0f, 1f, 0f);
				paramColObjImg [k].fillAmount = (float)mainParam [k] / mainParamMax;
				//「＋」は通常gauge更新
				iTween.ValueTo (paramObj [k], iTween.Hash (
					"from", paramBefore [k],
					"to", mainParam [k],
					"time", nextTime,
					"easetype", iTween.EaseType.linear,
					"onupdate", "GaugeAct",
					"onupdatetarget", paramObj [k]));
			} else if (mainParam [k] < paramBefore [k]) {
				paramObjImg [k].fillAmount = (float)mainParam [k] / mainParamMax;
				paramColObjImg [k].color = new Color (1f, 0f, 0f);
				//「-」は赤ゲージが更新
				iTween.ValueTo (paramColorObj [k], iTween.Hash (
					"from", paramBefore [k],
					"to", mainParam [k],
					"time", nextTime,
					"easetype", iTween.EaseType.linear,
					"onupdate", "GaugeAct",
					"onupdatetarget", paramColorObj [k]));
			} 
		}

		yield return new WaitForSeconds (nextTime);

		//イベントがすすむ、プレイ時間がたつ
		if (totalDay < 9999) {
			totalDay++;
			totalDayTextRefresh ();
			//自己記録更新
			if (totalDay > Manager.mg.totalDayMax) {
				Manager.mg.totalDayMax = totalDay;
				Entity_TrophyList checkList = Manager.mg.entityTrophyList;
				for (int j = 0; j < checkList.sheets[0].list.Count; j++) {
					if (Manager.mg.totalDayMax >= checkList.sheets [0].list [j].day) {
						break;
					}
				}//for
			}
		}


		//遊びを待たずにここは入ってしまう
		if (resultFlag) {
			yield break;
		} 

		//--次のイベントへ
		EventLoad ();
	}


	/// <summary>
	/// Finds the row whose eventID equals the current row's nextID by linear search. If no row
	/// matches, eventNow stays the same and the same row loads again.
	/// </summary>
	private void EventNext() {
		for (var j = 0; j < entityOpSet.sheets[groupNow].list.Count; j++){
			if (entityOpSet.sheets[groupNow].list[eventNow].nextID == entityOpSet.sheets[groupNow].list[j].eventID) {
				eventNow = j;
				break;
			}
		}
		EventLoad ();
	}


	public void totalDayTextRefresh() {
		totalDayText.text = "一途に恋して" + totalDay + "日目";
	}

}
