using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventManager : MonoBehaviour {
	/// <summary>
	/// Plays the main game: each day an event drawn from the open groups, its pages of typed text and
	/// layered images, choice buttons that shift four gauges, and once a gauge hits a bound the
	/// ending's story, then the result. It also replays an unlocked ending from the menu.
	/// </summary>
	public static EventManager evMg;

	public int eventIdListNum;     //今日のイベントのsetEventIdList番号
	public int eventNow;           //今のイベント
	public int groupNow;           //現在のイベントグループ
	public int mainParamMax;       //param上限
	public int[] mainParam;        //param値
	public int totalDay;           //プレイした日数
	public int[] selBtnDataNum;    //選択ボタンのnum番号
	public int resultEndNow;       //結末ID
	public float rplTimeNum;       //ボタンエフェクトのスピード
	public float rplsizeNum;       //ボタンPoint最大時のエフェクト限度値

	//param
	public GameObject[] paramObj;          //パラメータ横棒のオブジェクト
	public GameObject[] paramColorObj;     //パラメータ横棒のカラーオブジェクト
	//イベント関連
	public GameObject eventImgObj;         //イベントインスタオブジェ
	public GameObject selectButton;        //選択ボタンのプレハブ
	public GameObject eventImgParentObj;   //イベント画像の親オブジェクト
	public GameObject selBtnParentObj;     //選択ボタンの親オブジェクト
	public GameObject tapAreaObj;          //テキスト送り用ボタンオブジェ
	public GameObject tapSkipObj;          //テキスト送りSKIP用ボタンオブジェ

	public string[] eveImgWord;               //画像文字列分割用配列
	public string[] eveSelectID;              //選択肢の次にくるイベントIDを格納
	public string[] eveSelectWord;            //選択肢のテキストを格納

	public Text messageText;		//会話フレームの表示文字列（表面）
	public Text messageTextBack;	//会話フレームの表示文字列（裏面）
	public Text nameText;			//会話フレーム名前（表面）
	public Text nameTextBack;		//会話フレーム名前（裏面）
	public Text totalDayText;		//プレイした日数

	public string[] splitText;		//会話文章分割用配列
	public int pageCount;			//何ページ目か

	public bool textEnd;			//テキストが終わったか
	public bool eventEnd;			//処理が終わったか
	public bool selectFlag;			//ボタン押したか
	public bool resultFlag;			//結果画面移行に使用
	public bool endingFlag;			//結末の会話中か
	public bool demoFlag;			//メニューからの結末再生か

	private Image[] paramObjImg;			//初期値のGauge画像
	private Image[] paramColObjImg;		//初期値のCol色Gauge画像

	public RippleTimer[] rpTimer;		//selectボタンエフェクトの制御用1
	public UIRipple[] rpUi;				//selectボタンエフェクトの制御用2
	//描画イベント用一時記録
	public List<int> setEventIdList = new List<int>();

	private int textCount = -1;


	private void Awake() {
		evMg = this;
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
		endingFlag = false;
		demoFlag = false;
		messageText.text = string.Empty;
		messageTextBack.text = string.Empty;
		nameText.text = string.Empty;
		nameTextBack.text = string.Empty;

		int resumeId = 0;
		if (Manager.mg.gamePlayFlag) {
			// Resumes an interrupted game at the same day, gauges and event.
			Manager.mg.DataLoadTemp ();
			resumeId = setEventIdList [eventIdListNum];
			for (int g = 0; g < Manager.mg.entityEventList.sheets.Count; g++) {
				if (Manager.mg.entityEventList.sheets [g].list.Exists (p => p.eventID == resumeId)) {
					groupNow = g;
				}
			}
		} else {
			totalDay = 0;
			for (int k = 0; k < mainParam.Length; k++) {
				mainParam [k] = mainParamMax / 2;
				ParamGaugeInit (k);
			}
			setEventIdList.Clear ();
			totalDayTextRefresh ();
			Manager.mg.gamePlayFlag = true;
		}
		StartCoroutine (EventStartWait (resumeId));
	}

	private IEnumerator EventStartWait(int eventID) {
		// Waits until the fade object is gone, so the story starts only after the fade.
		while (Manager.mg.fadeImgObj.activeSelf) {
			yield return new WaitForSeconds(0f);
		}
		if (demoFlag) {
			EndingPlay (eventID);
		} else if (0 < eventID) {
			EventPlay (eventID);
		} else {
			EventDraw ();
		}
	}


	//その日のイベント抽選
	private void EventDraw() {
		List<int> drawGroup = new List<int> ();
		List<int> drawId = new List<int> ();
		Entity_EventList eventList = Manager.mg.entityEventList;
		for (int g = 0; g < eventList.sheets.Count; g++) {
			foreach (Entity_EventList.Param ev in eventList.sheets [g].list) {
				// Only open groups, events whose day range holds today and events not yet seen.
				if (Manager.mg.eventGroupFlag [g] && ev.dayMin <= totalDay && totalDay <= ev.dayMax
					&& !setEventIdList.Contains (ev.eventID)) {
					drawGroup.Add (g);
					drawId.Add (ev.eventID);
				}
			}
		}
		// Once every fitting event has been seen, the list starts over.
		if (drawId.Count == 0) {
			setEventIdList.Clear ();
			EventDraw ();
			return;
		}
		int drawNum = Random.Range (0, drawId.Count);
		groupNow = drawGroup [drawNum];
		setEventIdList.Add (drawId [drawNum]);
		eventIdListNum = setEventIdList.Count - 1;
		Manager.mg.DataSaveTemp ();
		EventPlay (drawId [drawNum]);
	}

	private void EventPlay(int eventID) {
		eventNow = Manager.mg.entityEventSet.sheets [groupNow].list.FindIndex (p => p.eventID == eventID);
		EventLoad ();
	}

	private void EndingPlay(int eventID) {
		endingFlag = true;
		eventNow = Manager.mg.entityEndSet.sheets [0].list.FindIndex (p => p.eventID == eventID);
		EventLoad ();
	}


	private void EventLoad() {
		selectFlag = false;
		string imgWord, setText, charName;
		if (endingFlag) {
			Entity_EndSet.Param endSet = Manager.mg.entityEndSet.sheets [0].list [eventNow];
			imgWord = endSet.imgName;
			setText = endSet.text;
			charName = endSet.charName;
		} else {
			Entity_EventSet.Param eventSet = Manager.mg.entityEventSet.sheets [groupNow].list [eventNow];
			imgWord = eventSet.imgName;
			setText = eventSet.text;
			charName = eventSet.charName;
		}
		eveImgWord = imgWord.Split ('|');	//イベント画像分割

		Manager.mg.ObjectDestroy ("EventImg");
		EventImgInst ();

		splitText = setText.Replace ("|NAME|", Manager.mg.playerName).Split ('#');			//テキスト分割

		//名前の有無
		nameText.text = charName == "null" ? Manager.mg.playerName : charName;
		nameTextBack.text = nameText.text;

		StartCoroutine ("TextRead");
	}


	//イベント子描画
	private void EventImgInst() {
		for (int imgNum = 0; imgNum < eveImgWord.Length; imgNum++) {
			GameObject imgObj = Instantiate (eventImgObj);
			imgObj.transform.SetParent (eventImgParentObj.transform, true);
			SpriteRenderer imgObjSpr = imgObj.GetComponent<SpriteRenderer> ();
			imgObjSpr.sprite = Resources.Load<Sprite> ("Images/" + eveImgWord [imgNum]);
			//重ね順
			imgObjSpr.sortingOrder = imgNum + 1;
			imgObj.transform.localScale = new Vector2 (2f, 2f);
			if (imgNum == 0) {
				imgObj.transform.position = new Vector2 (0f, 1.2f);
			}
		}
	}


	IEnumerator TextRead() {
		textEnd = false;
		eventEnd = false;

		//Skipボタン表示
		tapSkipObj.SetActive(true);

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
		if (pageCount >= splitText.Length) {
			eventEnd = true;
			pageCount = 0;
		} else {
			textEnd = true;
		}

		// The tap area appears only once the page is fully shown.
		tapAreaObj.SetActive (true);
	}


	//スキップ用
	public void SkipBtn() {
		textCount = splitText [pageCount].Length - 1;
		tapSkipObj.SetActive (false);
	}


	//skipボタンか会話フレームをタップした時呼び出し
	public void NextStepBtn() {
		if (textEnd) {
			tapAreaObj.SetActive (false);
			StartCoroutine ("TextRead");
			return;
		}
		if (!eventEnd || selectFlag) {
			return;
		}
		tapAreaObj.SetActive (false);

		// After the ending's last page: the result, or the menu when it was a replay.
		if (endingFlag) {
			int nextID = Manager.mg.entityEndSet.sheets [0].list [eventNow].nextID;
			if (0 < nextID) {
				EndingPlay (nextID);
			} else {
				Manager.mg.FadeStart (demoFlag ? SCENE_ID.MAIN : 30);
			}
			return;
		}

		Entity_EventSet.Param eventSet = Manager.mg.entityEventSet.sheets [groupNow].list [eventNow];
		if (resultFlag) {
			EndingSelect ();
		} else if (eventSet.selectID != "null") {
			SelectBtnInst ();
		} else if (0 < eventSet.nextID) {
			EventPlay (eventSet.nextID);
		} else {
			EventDraw ();
		}
	}


	//選択ボタン生成
	private void SelectBtnInst() {
		List<Entity_OpSet.Param> rows = Manager.mg.entityEventSet.sheets [groupNow].list;
		eveSelectID = rows [eventNow].selectID.Split ('|');
		eveSelectWord = rows [eventNow].selectText.Split ('|');
		selBtnDataNum = new int[eveSelectID.Length];
		for (int i = 0; i < eveSelectID.Length; i++) {
			int selNum = i;
			selBtnDataNum [i] = rows.FindIndex (p => p.eventID.ToString () == eveSelectID [selNum]);
			SelectBtn selBtn = SelectBtnMake (selectButton, selBtnParentObj, i, eveSelectWord [i], () => EventSelectButton (selNum)).GetComponent<SelectBtn> ();
			selBtn.btnId = i;
			selBtn.BtnInit ();
		}
		selectFlag = true;
	}

	/// <summary>
	/// One choice button from the prefab under parent, named SelectBtn + i and labelled by its child
	/// Text; the opening makes its buttons the same way.
	/// </summary>
	public static GameObject SelectBtnMake(GameObject prefab, GameObject parent, int i, string label, UnityAction act) {
		GameObject btnObj = Instantiate (prefab);
		btnObj.transform.SetParent (parent.transform, false);
		btnObj.name = "SelectBtn" + i;
		foreach (Transform child in btnObj.transform) {
			if (child.GetComponent<Text> () != null) {
				child.GetComponent<Text> ().text = label;
			}
		}
		btnObj.GetComponent<Button> ().onClick.AddListener (act);
		return btnObj;
	}


	//選択肢イベント
	public void EventSelectButton(int selNum) {
		Manager.mg.ObjectDestroy("SelectButton");
		// Restore every ripple to its base rate and size; TriggerDown changed them.
		for (int j = 0; j < rpTimer.Length; j++) {
			rpTimer [j].enabled = false;
			rpTimer[j].Rate = rplTimeNum;
			rpUi[j].MaxSize = rplsizeNum;
		}
		eventNow = selBtnDataNum[selNum];
		StartCoroutine (EventSelectAct());
	}

	private IEnumerator EventSelectAct() {
		float nextTime = 0.5f;
		Entity_EventSet.Param eventNowSet = Manager.mg.entityEventSet.sheets[groupNow].list[eventNow];

		int[] paramBefore = (int[])mainParam.Clone ();
		mainParam [0] += eventNowSet.param0;
		mainParam [1] += eventNowSet.param1;
		mainParam [2] += eventNowSet.param2;
		mainParam [3] += eventNowSet.param3;

		for (var k = 0; k < mainParam.Length; k++) {
			// Values are clamped to 0..mainParamMax. Hitting either bound sets resultFlag.
			if (mainParam [k] >= mainParamMax) {
				mainParam [k] = mainParamMax;
				resultFlag = true;
			}
			if (mainParam [k] <= 0) {
				mainParam [k] = 0;
				resultFlag = true;
			}
			// Gain: the green bar jumps to the new value while the main bar tweens up. Loss: the
			// main bar drops at once while the red bar tweens down.
			GameObject tweenObj = paramObj [k];
			if (mainParam [k] > paramBefore [k]) {
				paramColObjImg [k].color = new Color (0f, 1f, 0f);
				paramColObjImg [k].fillAmount = (float)mainParam [k] / mainParamMax;
			} else if (mainParam [k] < paramBefore [k]) {
				paramObjImg [k].fillAmount = (float)mainParam [k] / mainParamMax;
				paramColObjImg [k].color = new Color (1f, 0f, 0f);
				tweenObj = paramColorObj [k];
			} else {
				continue;
			}
			iTween.ValueTo (tweenObj, iTween.Hash (
				"from", paramBefore [k],
				"to", mainParam [k],
				"time", nextTime,
				"easetype", iTween.EaseType.linear,
				"onupdate", "GaugeAct",
				"onupdatetarget", tweenObj));
		}

		yield return new WaitForSeconds (nextTime);

		//イベントがすすむ、プレイ時間がたつ
		if (totalDay < 9999) {
			totalDay++;
			totalDayTextRefresh ();
			//自己記録更新
			if (totalDay > Manager.mg.totalDayMax) {
				Manager.mg.totalDayMax = totalDay;
			}
		}

		// A pick that opens a closed group: the message window counts up from the old number.
		if (0 < eventNowSet.addGroup && !Manager.mg.eventGroupFlag [eventNowSet.addGroup]) {
			LogManager.lgMg.LogInit ();
			Manager.mg.eventGroupFlag [eventNowSet.addGroup] = true;
			Manager.mg.DataSave ();
			Manager.mg.MesWindowOpen (LogManager.lgMg.unLockEvNum);
		}

		EventLoad ();
	}


	//結末の決定: the first ending whose day and gauge ranges hold the game's
	private void EndingSelect() {
		List<Entity_EndList.Param> endList = Manager.mg.entityEndList.sheets [0].list;
		resultEndNow = endList.FindIndex (p => p.dayMin <= totalDay && totalDay <= p.dayMax
			&& ParamIn (0, p.param0_min, p.param0_max) && ParamIn (1, p.param1_min, p.param1_max)
			&& ParamIn (2, p.param2_min, p.param2_max) && ParamIn (3, p.param3_min, p.param3_max));
		if (!Manager.mg.endingUnLockFlag [resultEndNow]) {
			Manager.mg.endingUnLockFlag [resultEndNow] = true;
			ResultManager.rslMg.newEndFlag = true;
		}
		Manager.mg.gamePlayFlag = false;
		Manager.mg.DataSave ();
		EndingPlay (endList [resultEndNow].eventID);
	}

	private bool ParamIn(int k, int min, int max) {
		return min <= mainParam [k] && mainParam [k] <= max;
	}


	//エンディングリストからの結末再生
	public void DemoEndingSelect(int num) {
		Manager.mg.FadeStart (25);
		demoFlag = true;
		StartCoroutine (EventStartWait (num));
	}


	public void ParamGaugeInit(int i) {
		paramObjImg [i].fillAmount = (float)mainParam [i] / mainParamMax;
		paramColObjImg [i].fillAmount = paramObjImg [i].fillAmount;
	}


	public void totalDayTextRefresh() {
		totalDayText.text = "一途に恋して" + totalDay + "日目";
	}

}
