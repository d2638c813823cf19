// The host's part that the Unity engine plays for the game: the scene with every object, component
// and inspector value that the scripts use, and the player's side (taps, typing, waiting) with the
// screen printed as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Objects are found and printed only by walking down from roots, so an object is reached only if
/// it is a root or has a root among its ancestors. Hidden holders like Prefabs are still walked by
/// Find and Tap.
/// </summary>
public static class Scene {
	private static List<GameObject> roots = new List<GameObject>();

	public static void Build() {
		// Engine and roots are emptied first, so calling Build again starts a fresh scene instead
		// of adding to the old one.
		Engine.Clear();
		roots.Clear();
		Manager mg = Add<Manager>("Manager", null);
		SoundManager sm = Add<SoundManager>("SoundManager", null);
		// The music and the effects get separate AudioSources on the same object, so
		// SoundManager.SEPlay's PlayOneShot plays beside the music and does not replace its clip.
		sm.bgmSource = sm.gameObject.AddComponent<AudioSource>();
		sm.seSource = sm.gameObject.AddComponent<AudioSource>();
		// The array order sets the index that SoundManager.BGMPlay takes: 0 is BGM_result and 3 is
		// BGM_title. These names are what Screen prints after "music:".
		sm.bgmClip = Clips("BGM_result", "BGM_menu", "BGM_story", "BGM_title");
		sm.seClip = Clips("SE_select", "SE_window", "SE_unlock");
		Add<AdManager>("AdManager", null);
		Add<NotifyPlugin>("NotifyPlugin", null);
		LogManager lg = Add<LogManager>("LogManager", null);
		NaviManager navi = Add<NaviManager>("NaviManager", null);
		OpEdManager op = Add<OpEdManager>("OpEdManager", null);
		EventManager ev = Add<EventManager>("EventManager", null);
		ResultManager rs = Add<ResultManager>("ResultManager", null);

		mg.fadeTime = 0.5f;
		mg.loadTime = 2f;
		mg.charaFirstName = "ユイ";
		mg.charaLastName = "春野";
		mg.playerName = "ハルト";
		mg.entityEventSet = Resources.Load<Entity_EventSet>("Entity_EventSet");
		mg.entityEventList = Resources.Load<Entity_EventList>("Entity_EventList");
		mg.entityEndSet = Resources.Load<Entity_EndSet>("Entity_EndSet");
		mg.entityEndList = Resources.Load<Entity_EndList>("Entity_EndList");
		mg.entityTrophyList = Resources.Load<Entity_TrophyList>("Entity_TrophyList");

		// Prefabs sit under an inactive holder, so the scene does not show them.
		GameObject prefabs = Obj("Prefabs", null);
		prefabs.SetActive(false);
		// The opening and the main game share one image prefab. The tag matches the string
		// EventManager passes to Manager.ObjectDestroy to clear the copies of a page.
		op.eventImgObj = ev.eventImgObj = Obj("EventImg", prefabs, typeof(SpriteRenderer));
		ev.eventImgObj.tag = "EventImg";
		op.selectButton = Btn("SelectButton", prefabs, string.Empty, null);
		ev.selectButton = Btn("SelectButton", prefabs, string.Empty, null);
		op.selectButton.tag = ev.selectButton.tag = "SelectButton";
		// Only the main game's choice prefab gets SelectBtn and its four point images. The
		// opening's buttons are plain.
		SelectBtn selBtn = ev.selectButton.AddComponent<SelectBtn>();
		selBtn.pointImgObj = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			selBtn.pointImgObj[i] = Img("Point" + i, ev.selectButton);
		}
		// The null label gives this button no Text child of its own, so its two named Text
		// children are its only texts.
		lg.endListBtnObj = Btn("EndListButton", prefabs, null, null);
		Txt("Name_Text", lg.endListBtnObj, string.Empty);
		Txt("Tips_Text", lg.endListBtnObj, string.Empty);
		lg.trpTxtObj = Txt("TrophyText", prefabs, string.Empty).gameObject;

		mg.mainBgObj = Img("MainBg", null);
		mg.sampleNameTxt = Txt("SampleName", mg.mainBgObj, string.Empty);

		mg.titleSceneObj = Obj("Title", null);
		mg.titleImgObj = Img("TitleImg", mg.titleSceneObj);
		mg.touchScrObj = Txt("TouchText", mg.titleSceneObj, "画面をタッチしてね").gameObject;
		// This button has no label, so it can only be tapped by its object name: "tap TouchArea".
		Btn("TouchArea", mg.titleSceneObj, null, () => mg.LoadStart(SCENE_ID.MAIN));

		mg.loadSceneObj = Obj("Load", null);
		Txt("LoadText", mg.loadSceneObj, "Now Loading...");
		mg.loadGaugeObj = Img("LoadGauge", mg.loadSceneObj, typeof(LoadGauge));

		GameObject menu = mg.menuSceneObj = Obj("Menu", null);
		Btn("Start", menu, "はじめる", () => mg.FadeStart(20));
		Btn("Opening", menu, "オープニング", () => mg.FadeStart(15));
		Btn("Log", menu, "ログ", mg.LogWindowOpen);
		Btn("Girl", menu, "ヒロイン", mg.GirlWindowOpen);
		Btn("Help", menu, "ヘルプ", () => mg.HelpWindowOpen(0));
		// There is no input field: the "type" command writes this Text's text directly.
		mg.inputTxt = Txt("NameField", menu, string.Empty);
		Btn("NameOK", menu, "OK", mg.NameInput);
		Btn("DevPage", menu, "開発者ページ", mg.DevPageOpen);
		Btn("Share", menu, "シェア", mg.TwitterOpen);
		Clock clock = Add<Clock>("Clock", menu);
		clock.hourHandObj = Img("HourHand", clock.gameObject);
		clock.minuteHandObj = Img("MinuteHand", clock.gameObject);
		clock.secondHandObj = Img("SecondHand", clock.gameObject);
		navi.naviTime = 2f;
		navi.waitTime = 0.5f;
		navi.closeFlag = true;
		navi.entityTipsList = Resources.Load<Entity_TipsList>("Entity_TipsList");
		navi.naviCharaObj = Obj("Navi", menu);
		navi.maskObj = Obj("NaviMask", navi.naviCharaObj);
		((RectTransform)navi.maskObj.transform).sizeDelta = new Vector2(100f, 100f);
		navi.charaImgObj = Img("NaviChara", navi.maskObj);
		navi.textAreaObj = Img("NaviTextArea", navi.naviCharaObj);
		navi.naviCharaTxt = Txt("NaviText", navi.textAreaObj, string.Empty);

		// These are the opening's starting values, and Story turns them into fills such as 40 →
		// 0.40. The main game's new int[4] shows 0.00 fills until EventManager.EventInit sets each
		// value to mainParamMax / 2.
		op.mainParam = new int[] { 50, 40, 60, 50 };
		op.entityOpSet = Resources.Load<Entity_OpSet>("Entity_OpSet");
		mg.opSceneObj = Story("Opening", op, op.NextStepBtn, op.SkipBtn, out op.opImgParentObj);
		ev.mainParam = new int[4];
		mg.eventSceneObj = Story("Event", ev, ev.NextStepBtn, ev.SkipBtn, out ev.eventImgParentObj);

		mg.resultSceneObj = Obj("Result", null);
		rs.totalDayTxt = Txt("TotalDay", mg.resultSceneObj, string.Empty);
		rs.endNameTxt = Txt("EndName", mg.resultSceneObj, string.Empty);
		rs.newIconObj = Txt("NewIcon", mg.resultSceneObj, "NEW").gameObject;
		Btn("Back", mg.resultSceneObj, "もどる", () => mg.FadeStart(SCENE_ID.MAIN));
		Btn("ResultShare", mg.resultSceneObj, "シェア", mg.TwitterOpen);

		mg.mesWinObj = Btn("MesWindow", null, null, mg.MesWindowClose);
		Txt("MesText", mg.mesWinObj, "新しいイベントが解放されました");
		mg.evUnLockGaugeObj = Img("UnlockGauge", mg.mesWinObj, typeof(NaviGauge));
		mg.evUnLockGaugeObj.GetComponent<NaviGauge>().unLockEvtxt = Txt("UnlockCount", mg.mesWinObj, string.Empty);

		mg.logWinObj = Img("LogWindow", null);
		lg.unLockEvNumTxt = Txt("EventCount", mg.logWinObj, string.Empty);
		lg.unLockEvGgObj = Img("EventGauge", mg.logWinObj);
		lg.unLockEdNumTxt = Txt("EndingCount", mg.logWinObj, string.Empty);
		lg.unLockEdGgObj = Img("EndingGauge", mg.logWinObj);
		lg.unLockTrophyNumTxt = Txt("TrophyCount", mg.logWinObj, string.Empty);
		lg.unLockTrophyGgObj = Img("TrophyGauge", mg.logWinObj);
		lg.courseDayMaxTxt = Txt("DayMax", mg.logWinObj, string.Empty);
		Btn("EndList", mg.logWinObj, "エンディング", lg.EndListWindowOpen);
		Btn("Trophy", mg.logWinObj, "トロフィー", lg.TrophyWindowOpen);
		Btn("LogClose", mg.logWinObj, "とじる", mg.LogWindowClose);

		mg.girlWinObj = Img("GirlWindow", null);
		Txt("GirlInfo", mg.girlWinObj, "春野ユイ　高校二年生。となりの家の幼なじみ。");
		Btn("GirlClose", mg.girlWinObj, "とじる", mg.GirlWindowClose);
		mg.helpWinObj = new GameObject[2];
		string[] help = { "ゲージが0か最大になると、告白の日がやってくる。", "選択肢でゲージが動くよ。長押しで、動くゲージが光る。" };
		for (int i = 0; i < 2; i++) {
			int num = i;
			mg.helpWinObj[i] = Img("Help" + i, null);
			Txt("HelpText", mg.helpWinObj[i], help[i]);
			Btn("HelpClose" + i, mg.helpWinObj[i], "とじる", () => mg.HelpWindowClose(num));
		}
		lg.endListWinObj = Img("EndListWindow", null);
		lg.endListMoveObj = Obj("EndListContent", lg.endListWinObj);
		Btn("EndListClose", lg.endListWinObj, "とじる", lg.EndListWindowClose);
		lg.trpWinObj = Img("TrophyWindow", null);
		lg.trpMoveObj = Obj("TrophyContent", lg.trpWinObj);
		Btn("TrophyClose", lg.trpWinObj, "とじる", lg.TrophyWindowClose);
		// Each window is hidden on itself, after its children are built. Print therefore skips the
		// whole subtree, and Tap reports its buttons as hidden.
		foreach (GameObject win in new[] { mg.mesWinObj, mg.logWinObj, mg.girlWinObj, mg.helpWinObj[0], mg.helpWinObj[1], lg.endListWinObj, lg.trpWinObj }) {
			win.SetActive(false);
		}

		mg.fadeImgObj = Img("Fade", null, typeof(Fade));
		// EventManager.EventStartWait waits while this object is active, so the fade starts
		// inactive and fully transparent.
		mg.fadeImgObj.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		mg.fadeImgObj.SetActive(false);
	}

	// The opening's and the main game's shared layout: four gauges, the message frame, the tap area,
	// skip, the images' and the choice buttons' parents.
	private static GameObject Story(string name, dynamic mgr, UnityAction next, UnityAction skip, out GameObject images) {
		// mgr is dynamic, so each member below is looked up at run time. OpEdManager and
		// EventManager both work without a shared type, and a wrong member name throws only when
		// Build runs.
		GameObject scene = Obj(name, null);
		string[] labels = { "好感度", "勇気", "信頼", "元気" };
		GameObject[] gauges = new GameObject[4];
		GameObject[] colors = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			// The colored bar is made before its gauge, so it comes first among the siblings.
			// EventSelectAct uses it to show the difference: on a rise from 50 to 60 it is set
			// green at 0.60 while the gauge tweens from 0.50 up to 0.60; on a fall the gauge drops
			// at once and the red bar tweens down.
			colors[i] = Img(labels[i] + "(色)", scene, typeof(Gauge));
			gauges[i] = Img(labels[i], scene, typeof(Gauge), typeof(RippleTimer), typeof(UIRipple));
			// The divisor is a fixed 100f, not mainParamMax. The two agree only while mainParamMax
			// stays at 100.
			gauges[i].GetComponent<Image>().fillAmount = colors[i].GetComponent<Image>().fillAmount = mgr.mainParam[i] / 100f;
			// Ripples start off and at the same rate and size as rplTimeNum and rplsizeNum.
			// EventSelectButton restores these values after each pick.
			gauges[i].GetComponent<RippleTimer>().enabled = false;
			gauges[i].GetComponent<RippleTimer>().Rate = 1f;
			gauges[i].GetComponent<UIRipple>().MaxSize = 0.1f;
		}
		mgr.paramObj = gauges;
		mgr.paramColorObj = colors;
		mgr.rpTimer = gauges.Select(g => g.GetComponent<RippleTimer>()).ToArray();
		mgr.rpUi = gauges.Select(g => g.GetComponent<UIRipple>()).ToArray();
		mgr.mainParamMax = 100;
		mgr.rplTimeNum = 1f;
		mgr.rplsizeNum = 0.1f;
		mgr.totalDayText = Txt("DayText", scene, string.Empty);
		images = Obj("Images", scene);
		mgr.nameText = Txt("NameText", scene, string.Empty);
		mgr.nameTextBack = Txt("NameTextBack", scene, string.Empty);
		mgr.messageText = Txt("MessageText", scene, string.Empty);
		mgr.messageTextBack = Txt("MessageTextBack", scene, string.Empty);
		mgr.selBtnParentObj = Obj("Choices", scene);
		// The tap area can be tapped as "tap ▼" or "tap TapArea". It and Skip start hidden, and
		// TextRead shows them.
		mgr.tapAreaObj = Btn("TapArea", scene, "▼", next);
		mgr.tapSkipObj = Btn("Skip", scene, "SKIP", skip);
		mgr.tapAreaObj.SetActive(false);
		mgr.tapSkipObj.SetActive(false);
		scene.SetActive(false);
		return scene;
	}

	private static GameObject Obj(string name, GameObject parent, params Type[] components) {
		GameObject obj = new GameObject(name, components);
		if (parent == null) {
			roots.Add(obj);
		} else {
			// worldPositionStays false keeps the local transform unchanged under the new parent.
			// Objects with a parent are not added to roots.
			obj.transform.SetParent(parent.transform, false);
		}
		return obj;
	}

	private static T Add<T>(string name, GameObject parent) where T : Component {
		return Obj(name, parent, typeof(T)).GetComponent<T>();
	}

	private static Text Txt(string name, GameObject parent, string text) {
		Text txt = Add<Text>(name, parent);
		txt.text = text;
		return txt;
	}

	private static GameObject Img(string name, GameObject parent, params Type[] components) {
		// Image always comes first, followed by any extra components. With none given, only an
		// Image is added.
		return Obj(name, parent, new[] { typeof(Image) }.Concat(components).ToArray());
	}

	private static GameObject Btn(string name, GameObject parent, string label, UnityAction act) {
		GameObject obj = Obj(name, parent, typeof(Button));
		// A null label adds no Text child. An empty label adds an empty one, which SelectBtnMake
		// later fills, because it writes every Text child of a copied button.
		if (label != null) {
			Txt("Text", obj, label);
		}
		if (act != null) {
			obj.GetComponent<Button>().onClick.AddListener(act);
		}
		return obj;
	}

	private static AudioClip[] Clips(params string[] names) {
		return names.Select(n => new AudioClip { name = n }).ToArray();
	}

	private static IEnumerable<GameObject> All() {
		// Traversal is depth-first and parent-first, in creation order, and it includes inactive
		// objects.
		return roots.SelectMany(r => Tree(r.transform));
	}

	private static IEnumerable<GameObject> Tree(Transform t) {
		yield return t.gameObject;
		foreach (Transform child in t) {
			foreach (GameObject o in Tree(child)) {
				yield return o;
			}
		}
	}

	// The object of that name, a shown one first.
	public static GameObject Find(string name) {
		// OrderBy is stable and false sorts before true, so active objects come first, then tree
		// order. For example, both SelectButton prefabs are inactive, so the opening's one, made
		// first, is returned. Null is returned when nothing matches.
		return All().Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
	}

	// Runs one typed command: tap LABEL, type NAME TEXT, wait SECONDS or NAME METHOD [ARG].
	// Returns what it has to say, or null.
	public static string Run(string line) {
		// The split makes at most three parts, so the third keeps its spaces: "type NameField a b"
		// sets the text "a b".
		string[] word = line.Trim().Split(' ', 3);
		switch (word[0]) {
			case "tap":
				// The rest of the trimmed line after "tap " is taken whole, so a label with spaces
				// stays intact.
				return Tap(line.Trim().Substring(4));
			case "type":
				Find(word[1]).GetComponent<Text>().text = word.Length > 2 ? word[2] : string.Empty;
				return null;
			case "wait":
				// InvariantCulture makes "0.5" parse the same on any system locale.
				Wait(float.Parse(word[1], CultureInfo.InvariantCulture));
				return null;
			default:
				GameObject obj = Find(word[0]);
				if (obj == null) {
					return "no object " + word[0];
				}
				// The third word is passed as a string argument; without one, null is passed.
				obj.SendMessage(word[1], word.Length > 2 ? word[2] : null);
				return null;
		}
	}

	// Taps the shown button whose object name or label is label.
	public static string Tap(string label) {
		// A button matches by its own name or by any Text in its subtree whose text equals label
		// exactly. For example, "tap とじる" matches every close button; the first one that is active
		// and interactable in tree order wins.
		List<GameObject> found = All().Where(o => o.GetComponent<Button>() != null
			&& (o.name == label || Tree(o.transform).Any(c => c.GetComponent<Text>() != null && c.GetComponent<Text>().text == label))).ToList();
		GameObject shown = found.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<Button>().interactable);
		if (shown == null) {
			// Three cases are told apart: nothing matched, a match is shown but not interactable,
			// or every match is hidden.
			return found.Count == 0 ? "no button " + label : found.Any(o => o.activeInHierarchy) ? label + " can't be tapped" : label + " is hidden";
		}
		shown.GetComponent<Button>().onClick.Invoke();
		return null;
	}

	public static void Wait(float seconds) {
		// end is fixed before the first frame. The 1 ms margin keeps float drift in the summed
		// Time.time from costing one extra frame. A zero or negative wait runs no frames.
		for (float end = Time.time + seconds; Time.time < end - 0.001f;) {
			Engine.Frame();
		}
	}

	// The screen as text: each shown object with a text, a picture, a gauge or a button.
	public static string Screen() {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("== scene " + Manager.mg.sceneId + ", " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s");
		foreach (GameObject root in roots) {
			Print(sb, root.transform, 0);
		}
		if (SoundManager.smg.bgmSource.isPlaying) {
			sb.AppendLine("music: " + SoundManager.smg.bgmSource.clip.name);
		}
		sb.AppendLine("ads: " + string.Join(", ", AdManager.adMg.shownAds));
		return sb.ToString();
	}

	private static void Print(StringBuilder sb, Transform t, int depth) {
		GameObject o = t.gameObject;
		// activeSelf is checked, and returning here also skips every child. A hidden holder such
		// as Prefabs therefore prints nothing below it.
		if (!o.activeSelf) {
			return;
		}
		string line = string.Empty;
		Text text = o.GetComponent<Text>();
		// An empty text adds nothing. An object with only an empty Text prints no line of its own,
		// but its children are still printed.
		if (text != null && text.text != string.Empty) {
			line += " \"" + text.text.Replace("\n", "\\n") + "\"" + Alpha(text);
		}
		Image img = o.GetComponent<Image>();
		if (img != null) {
			line += " <" + (img.sprite != null ? img.sprite.name : string.Empty) + ">" + Alpha(img);
			// A gauge prints its fill even when full (fill 1.00); other images print a fill only
			// when it is below 1.
			if (img.fillAmount < 1f || o.GetComponent<Gauge>() != null) {
				line += " fill " + img.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
			}
			if (t.rotation.eulerAngles.z != 0f) {
				line += " angle " + t.rotation.eulerAngles.z;
			}
			// The color is named by its largest channel, so (0,1,0) prints green. White and black
			// have no single largest channel, so they print neither.
			if (img.color.g > img.color.r && img.color.g > img.color.b) {
				line += " green";
			} else if (img.color.r > img.color.g && img.color.r > img.color.b) {
				line += " red";
			}
		}
		SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
		if (sr != null) {
			line += " <" + (sr.sprite == null ? "none" : sr.sprite.name) + "> order " + sr.sortingOrder;
		}
		Button btn = o.GetComponent<Button>();
		if (btn != null) {
			line += btn.interactable ? " [button]" : " [button, off]";
		}
		RippleTimer rpl = o.GetComponent<RippleTimer>();
		if (rpl != null && rpl.enabled) {
			line += " ripple rate " + rpl.Rate.ToString("0.00", CultureInfo.InvariantCulture) + " size " + o.GetComponent<UIRipple>().MaxSize.ToString("0.000", CultureInfo.InvariantCulture);
		}
		if (line != string.Empty) {
			// Indentation is two spaces per level of depth. Depth counts every ancestor, including
			// those that printed no line.
			sb.AppendLine(new string(' ', depth * 2) + o.name + ":" + line);
		}
		foreach (Transform child in t) {
			Print(sb, child, depth + 1);
		}
	}

	private static string Alpha(Graphic g) {
		// Alpha is printed only when below 1, so a fully opaque graphic adds nothing.
		return g.color.a < 1f ? " alpha " + g.color.a.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
	}
}
