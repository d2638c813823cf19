using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the example joins it: the scene it builds, its frames and the player's commands.
public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test. DeleteAll first
	/// loads any save file into memory and then clears it, so an earlier run's save never reaches a
	/// test; the file stays on disk until the next Save.
	/// </summary>
	public GameTests() {
		PlayerPrefs.DeleteAll();
	}

	// A save as the game writes it: the opening and help seen, and a game under way at the first
	// of the seen events when there are any.
	private static void Saved(int day, int[] gauges, params int[] seen) {
		PlayerPrefsX.SetBool("OpFlag", true);
		PlayerPrefsX.SetBool("helpFlag", true);
		if (seen.Length > 0) {
			PlayerPrefsX.SetBool("gamePlayFlag", true);
			PlayerPrefs.SetInt("totalDayTemp", day);
			PlayerPrefsX.SetIntArray("mainParamTemp", gauges);
			PlayerPrefsUtility.SaveList("setEventIdList", seen.ToList());
		}
		// The prefs must be written before Boot so the new scene reads them. The 2.1 s wait covers
		// the title load, which the title test shows finishing between 1 s and 2.1 s after the
		// tap.
		Boot();
		Scene.Run("tap TouchArea");
		Scene.Wait(2.1f);
	}

	/// <summary>
	/// The single frame runs Awake, Start and a first Update for every component built in an active
	/// hierarchy.
	/// </summary>
	private static void Boot() {
		Scene.Build();
		Engine.Frame();
	}

	/// <summary>
	/// An object that Scene.Find cannot find counts as not shown.
	/// </summary>
	private static bool Shown(string name) {
		GameObject obj = Scene.Find(name);
		return obj != null && obj.activeInHierarchy;
	}

	private static string Txt(string name) {
		return Scene.Find(name).GetComponent<Text>().text;
	}

	// Skips and taps through pages until cond holds.
	private static void Until(Func<bool> cond) {
		// The condition is checked before each round, and each round advances 0.4 s of game time.
		// After 300 rounds (120 s) the final assert fails instead of looping forever.
		for (int i = 0; i < 300 && !cond(); i++) {
			Scene.Run("tap SKIP");
			Scene.Wait(0.2f);
			Scene.Run("tap ▼");
			Scene.Wait(0.2f);
		}
		Assert.True(cond());
	}

	private static void WaitFor(Func<bool> cond) {
		// 5000 frames of 0.02 s is a cap of 100 s of game time.
		for (int i = 0; i < 5000 && !cond(); i++) {
			Engine.Frame();
		}
		Assert.True(cond());
	}

	private static void ToMenu() {
		Boot();
		Scene.Run("tap TouchArea");
		Scene.Wait(2.1f);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap 一緒に行く");
		// The test needs both conditions, because the fade test shows the scene id switching while
		// Fade is still shown.
		Until(() => Manager.mg.sceneId == SCENE_ID.MAIN && !Shown("Fade"));
	}

	private static string Output(Action act) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// The finally block restores the console even when act throws, so later output is not
		// swallowed into a writer that is thrown away.
		try {
			act();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void StartShowsTitleNoticeNameMusicAndPulse() {
		string printed = Output(Boot);
		// \r is stripped so the check does not depend on the platform's line ending. The cancel
		// call must be printed right before the repeat schedule.
		Assert.Contains("[android] jp.my.localnotifyplugin.localNotification.CancelNotification(211042)\n[android] jp.my.localnotifyplugin.localNotification.sendNotificationRepeat(", printed.Replace("\r", ""));
		Assert.Contains(", 604800, 211042)", printed);
		string screen = Scene.Screen();
		Assert.Contains("SampleName: \"名前:ハルト\"", screen);
		Assert.Matches("TitleImg: <title_[012]>", screen);
		Assert.Contains("music: BGM_title", screen);
		// The tap text is checked nearly transparent 0.74 s in and nearly opaque 1.48 s in, which
		// proves that its alpha moves back and forth.
		Scene.Wait(0.74f);
		Assert.InRange(Scene.Find("TouchText").GetComponent<Text>().color.a, 0f, 0.05f);
		Scene.Wait(0.74f);
		Assert.InRange(Scene.Find("TouchText").GetComponent<Text>().color.a, 0.95f, 1f);
	}

	[Fact]
	public void TitleTapLoadsWithMediumAdThenBootGoesToOpening() {
		Boot();
		Scene.Run("tap TouchArea");
		Scene.Wait(1f);
		Assert.Equal(5, Manager.mg.sceneId);
		// Halfway through the 2 s load the gauge is near half full, and only the medium ad has
		// been shown.
		Assert.InRange(Scene.Find("LoadGauge").GetComponent<Image>().fillAmount, 0.45f, 0.55f);
		Assert.Equal(new[] { "medium" }, AdManager.adMg.shownAds);
		Scene.Wait(1.1f);
		Assert.Equal(15, Manager.mg.sceneId);
	}

	[Fact]
	public void OpeningPlaysPagesAndChoiceThenMenu() {
		Boot();
		Scene.Run("tap TouchArea");
		Scene.Wait(2.02f);
		// After 2.02 s only a few characters of the first page are typed; SKIP then shows the
		// whole page.
		Assert.True(Txt("MessageText").Length < 4);
		Scene.Run("tap SKIP");
		Scene.Wait(0.2f);
		Assert.Equal("春の朝。", Txt("MessageText"));
		Assert.Equal("ハルト", Txt("NameText"));
		Scene.Run("tap ▼");
		Scene.Wait(1f);
		Assert.Equal("ハルトは今日から高校二年生になった。", Txt("MessageText"));
		Until(() => Shown("SelectBtn0"));
		Assert.Equal("ユイ", Txt("NameText"));
		Assert.Contains("EventImg(Clone): <bg_street> order 1\n    EventImg(Clone): <chara_0> order 2", Scene.Screen().Replace("\r", ""));
		Assert.Contains("SelectBtn1: [button]\n      Text: \"先に行く\"", Scene.Screen().Replace("\r", ""));
		Scene.Run("tap 一緒に行く");
		Scene.Wait(0.6f);
		Assert.Equal(new[] { 60, 40, 55, 50 }, OpEdManager.oeMg.mainParam);
		// A gauge value maps to its bar's fill as value / 100, so 60 gives 0.60 and 55 gives 0.55.
		Assert.Contains("好感度(色): <> fill 0.60 green", Scene.Screen());
		Assert.Contains("信頼(色): <> fill 0.55 red", Scene.Screen());
		Assert.Equal("一途に恋して1日目", Txt("DayText"));
		Until(() => Manager.mg.sceneId == SCENE_ID.MAIN && !Shown("Fade"));
		Assert.True(PlayerPrefsX.GetBool("OpFlag", false));
		string screen = Scene.Screen();
		Assert.Contains("HelpText: \"ゲージが0か最大に", screen);
		Assert.Contains("music: BGM_menu", screen);
		Assert.Contains("ads: banner", screen);
	}

	[Fact]
	public void FadeDarkensSwitchesWhileDarkAndClears() {
		ToMenu();
		Scene.Run("tap オープニング");
		// At 0.25 s the fade is half dark and the scene has not yet switched. By 0.55 s it is
		// nearly opaque and the scene is 15, and by 1.05 s the fade is hidden.
		Scene.Wait(0.25f);
		Assert.InRange(Scene.Find("Fade").GetComponent<Image>().color.a, 0.4f, 0.6f);
		Assert.Equal(SCENE_ID.MAIN, Manager.mg.sceneId);
		Scene.Wait(0.3f);
		Assert.Equal(15, Manager.mg.sceneId);
		Assert.InRange(Scene.Find("Fade").GetComponent<Image>().color.a, 0.8f, 1f);
		Scene.Wait(0.5f);
		Assert.False(Shown("Fade"));
	}

	[Fact]
	public void TypedNameIsStoredAsBase64AndSurvivesRestartAndEmptyFieldKeepsIt() {
		ToMenu();
		Scene.Run("type NameField ミナト");
		Scene.Run("tap NameOK");
		Assert.Equal("名前:ミナト", Txt("SampleName"));
		// The name is stored as Base64 of its UTF-16 little-endian bytes. Saved then reboots, and
		// tapping NameOK with the field still empty keeps the stored name.
		Assert.Equal(Convert.ToBase64String(Encoding.Unicode.GetBytes("ミナト")), PlayerPrefs.GetString("playerName"));
		Saved(0, null);
		Assert.Equal("名前:ミナト", Txt("SampleName"));
		Scene.Run("tap NameOK");
		Assert.Equal("ミナト", Manager.mg.playerName);
	}

	[Fact]
	public void GuideShowsRandomTipClosesAndShowsRowZeroOnNaviInitOne() {
		ToMenu();
		WaitFor(() => Txt("NaviText") != string.Empty);
		// Row 0 is left out because it is the greeting NaviInit 1 shows. Single fails unless
		// exactly one other tip, with |NAME| replaced by the default ハルト, matches the shown text.
		Entity_TipsList.Param tip = NaviManager.naviMg.entityTipsList.sheets[0].list.Skip(1).Single(p => p.Text.Replace("|NAME|", "ハルト") == Txt("NaviText"));
		Assert.Equal("navi_" + tip.ImageNum, Scene.Find("NaviChara").GetComponent<Image>().sprite.name);
		WaitFor(() => !Shown("Navi"));
		Scene.Run("NaviManager NaviInit 1");
		WaitFor(() => Txt("NaviText") != string.Empty);
		Assert.Equal("おかえりなさい、ハルトくん！", Txt("NaviText"));
		Scene.Run("tap はじめる");
		Scene.Wait(1.2f);
		Assert.False(Shown("Navi"));
	}

	[Fact]
	public void LogWindowCountsEventsEndingsTrophiesAndBestDay() {
		PlayerPrefs.SetInt("totalDayMax", 7);
		PlayerPrefsX.SetBoolArray("endingUnLockFlag", new[] { false, true, false });
		PlayerPrefsX.SetBoolArray("eventGroupFlag", new[] { true, true });
		Saved(0, null);
		Scene.Run("tap ログ");
		Assert.Equal("7/7", Txt("EventCount"));
		Assert.Equal("1/3", Txt("EndingCount"));
		Assert.Equal("2/3", Txt("TrophyCount"));
		Assert.Equal("最長純愛日数 7", Txt("DayMax"));
		// Compared to 3 decimal places, so a fill of about 0.667 passes.
		Assert.Equal(2f / 3f, Scene.Find("TrophyGauge").GetComponent<Image>().fillAmount, 3);
	}

	[Fact]
	public void EndingListLocksUnseenEndingsAndTrophiesShowOnceReached() {
		PlayerPrefs.SetInt("totalDayMax", 7);
		PlayerPrefsX.SetBoolArray("endingUnLockFlag", new[] { false, true, false });
		Saved(0, null);
		Scene.Run("tap ログ");
		Scene.Run("tap エンディング");
		string screen = Scene.Screen().Replace("\r", "");
		Assert.Contains("EndListButton(Clone): [button, off]\n      Name_Text: \"？？？？？？\"\n      Tips_Text: \"恋愛日数5日以上が条件\"", screen);
		Assert.Contains("EndListButton(Clone): [button]\n      Name_Text: \"早すぎた告白\"", screen);
		// Scene.Run returns this message instead of tapping when the button is off.
		Assert.Equal("？？？？？？ can't be tapped", Scene.Run("tap ？？？？？？"));
		Scene.Run("tap トロフィー");
		Assert.Equal("一週間の恋\n純愛期間7日達成", Txt("Trophy1"));
		Assert.Equal("？？？？？？\n純愛期間30日達成で開放", Txt("Trophy2"));
	}

	[Fact]
	public void GirlAndHelpWindowsOpenCloseAndAllClose() {
		Saved(0, null);
		Scene.Run("tap ヒロイン");
		Assert.True(Shown("GirlWindow"));
		Scene.Run("tap GirlClose");
		Assert.False(Shown("GirlWindow"));
		Scene.Run("tap ヘルプ");
		Scene.Run("tap ヒロイン");
		Scene.Run("tap ログ");
		Scene.Run("Manager WindowAllClose");
		// Shown is used as the predicate, so the assert fails if any of the three windows is still
		// shown.
		Assert.DoesNotContain(new[] { "Help0", "GirlWindow", "LogWindow" }, Shown);
	}

	[Fact]
	public void ClockHandsShowTheTime() {
		Saved(0, null);
		DateTime now = DateTime.Now;
		Engine.Frame();
		// The minute hand turns -6° per minute. The hour hand turns -30° per hour plus -0.5° per
		// minute, so 3:30 gives -90 - 15 = -105.
		Assert.Equal(now.Minute * -6f, Scene.Find("MinuteHand").transform.rotation.eulerAngles.z);
		Assert.Equal(now.Hour * -30 + now.Minute * -0.5f, Scene.Find("HourHand").transform.rotation.eulerAngles.z);
	}

	[Fact]
	public void ShareAndDeveloperPageGoToTheirStandIns() {
		Saved(0, null);
		string printed = Output(() => {
			Scene.Run("tap シェア");
			Engine.Frame();
			Scene.Run("tap 開発者ページ");
		});
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenShot.png")));
		Assert.Contains("[share] 一途に恋して0日目のつぶやき #永久ループ  Android版:https://play.google.com/store/apps/details?id=com.example.loop", printed);
		Assert.Contains("[browser] http://www.studio.example/info/sp/", printed);
	}

	[Fact]
	public void NewGameDrawsAnEventPlaysPagesAndMovesGaugesOnAPick() {
		ToMenu();
		Scene.Run("tap はじめる");
		Scene.Wait(1.04f);
		Assert.True(Shown("Help1"));
		Assert.Contains(EventManager.evMg.setEventIdList.Single(), new[] { 10, 20, 30, 50, 160 });
		// Assert.StartsWith takes the expected start first: the shown text must be a prefix of
		// page 0, and the next line checks that it is not the whole page yet.
		Assert.StartsWith(Txt("MessageText"), EventManager.evMg.splitText[0]);
		Assert.NotEqual(Txt("MessageText"), EventManager.evMg.splitText[0]);
		Until(() => Shown("SelectBtn1"));
		// The row must be read before the tap, while selBtnDataNum still describes the buttons on
		// screen.
		Entity_EventSet.Param pick = Manager.mg.entityEventSet.sheets[EventManager.evMg.groupNow].list[EventManager.evMg.selBtnDataNum[0]];
		Scene.Run("tap SelectBtn0");
		Scene.Wait(0.6f);
		// A new game starts every gauge at 50, so each gauge is 50 plus the picked row's change; a
		// param0 of 10 gives 60.
		Assert.Equal(new[] { 50 + pick.param0, 50 + pick.param1, 50 + pick.param2, 50 + pick.param3 }, EventManager.evMg.mainParam);
		Assert.Equal("一途に恋して1日目", Txt("DayText"));
		Until(() => EventManager.evMg.setEventIdList.Count == 2);
	}

	[Fact]
	public void RippleFollowsThePressedChoice() {
		Saved(0, new[] { 50, 50, 50, 50 }, 30);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("SelectBtn0 TriggerDown");
		// Pressing button 0 turns on timers 1 and 2 only, and the same press sets their rate and
		// ripple size.
		Assert.Equal(new[] { false, true, true, false }, EventManager.evMg.rpTimer.Select(r => r.enabled));
		Assert.Equal(0.7f, EventManager.evMg.rpTimer[1].Rate, 4);
		Assert.Equal(0.1075f, EventManager.evMg.rpUi[1].MaxSize, 4);
		Assert.Contains("    SelectBtn0: [button]\n      Text: \"隣に座る\"\n      Point1: <>\n      Point2: <>\n    SelectBtn1", Scene.Screen().Replace("\r", ""));
		Scene.Run("SelectBtn0 TriggerExit");
		Assert.DoesNotContain(EventManager.evMg.rpTimer, r => r.enabled);
	}

	[Fact]
	public void PickWithAddGroupOpensTheGroupAndCountsItUp() {
		Saved(0, new[] { 50, 50, 50, 50 }, 50);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap 手伝う");
		Scene.Wait(0.6f);
		// The flags are read back with a length of 17, and group 1 must now be open.
		Assert.True(PlayerPrefsX.GetBoolArray("eventGroupFlag", false, 17)[1]);
		Assert.Equal("6/7", Txt("UnlockCount"));
		// The message window ignores taps until the count has finished going from 6/7 to 7/7,
		// which takes about 1.6 s.
		Assert.Equal("MesWindow can't be tapped", Scene.Run("tap MesWindow"));
		Scene.Wait(1.6f);
		Assert.Equal("7/7", Txt("UnlockCount"));
		Scene.Run("tap MesWindow");
		Assert.False(Shown("MesWindow"));
	}

	[Fact]
	public void GameLeftMidwayResumesAtTheSameDayGaugesAndEvent() {
		Saved(0, null);
		Scene.Run("tap はじめる");
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap SelectBtn0");
		Until(() => EventManager.evMg.setEventIdList.Count == 2);
		int[] gauges = EventManager.evMg.mainParam;
		int eventId = EventManager.evMg.setEventIdList[1];
		// Booting again without clearing the prefs plays the part of closing and reopening the
		// app.
		Boot();
		Scene.Run("tap TouchArea");
		Scene.Wait(2.1f);
		Assert.Equal(20, Manager.mg.sceneId);
		Assert.Equal(gauges, EventManager.evMg.mainParam);
		Assert.Equal("一途に恋して1日目", Txt("DayText"));
		Assert.Equal(eventId, Manager.mg.entityEventSet.sheets[EventManager.evMg.groupNow].list[EventManager.evMg.eventNow].eventID);
	}

	[Fact]
	public void GaugeAtABoundEndsTheGameWithItsEndingAndResult() {
		Saved(5, new[] { 90, 50, 50, 50 }, 20);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap ありがたく食べる");
		Until(() => Manager.mg.sceneId == 30);
		// The save was at day 5, so the ending screen reports day 6, and 6 becomes the best day.
		Assert.Equal("勇気を出して6日目の告白", Txt("TotalDay"));
		Assert.Equal("恋の結末 No.1\n両想いの告白", Txt("EndName"));
		Assert.True(Shown("NewIcon"));
		Assert.Equal(new[] { true, false, false }, PlayerPrefsX.GetBoolArray("endingUnLockFlag", false, 3));
		// The default of true makes the assert fail unless false was actually stored.
		Assert.False(PlayerPrefsX.GetBool("gamePlayFlag", true));
		Assert.Equal(6, PlayerPrefs.GetInt("totalDayMax"));
		Scene.Run("tap もどる");
		Scene.Wait(1.1f);
		Scene.Run("tap ログ");
		Assert.Equal("1/3", Txt("EndingCount"));
		// A second ResultInit, with the ending already unlocked, must not show the NEW icon again.
		ResultManager.rslMg.ResultInit();
		Assert.False(Shown("NewIcon"));
	}

	[Fact]
	public void UnlockedEndingReplaysFromTheListAndReturnsToMenu() {
		PlayerPrefsX.SetBoolArray("endingUnLockFlag", new[] { false, true, false });
		Saved(0, null);
		Scene.Run("tap ログ");
		Scene.Run("tap エンディング");
		Scene.Run("tap 早すぎた告白");
		Scene.Wait(1.2f);
		Assert.Equal(25, Manager.mg.sceneId);
		Until(() => Txt("MessageText") == "まだ、早いと思うの。");
		Until(() => Manager.mg.sceneId == SCENE_ID.MAIN);
		// Replaying an ending from the list leaves the unlock flags as they were.
		Assert.Equal(new[] { false, true, false }, Manager.mg.endingUnLockFlag);
	}

	// A gauge past a bound is clamped and ends the game with the first ending whose day and gauge
	// ranges hold: day 3 is too soon for No.1, whatever the gauge.
	[Theory]
	[InlineData(2, 90, 20, "ありがたく食べる", 100, 1)]
	[InlineData(7, 10, 10, "言い訳する", 0, 2)]
	public void GaugeIsClampedAndTheEndingIsTheFirstRowWhoseRangesHold(int day, int gauge, int eventId, string pick, int clamped, int ending) {
		// Row 1: 90 plus the pick passes 100, so the gauge is clamped to 100, and at day 3 the
		// ending index is 1. The No.1 ending of the test above sets flag 0, so index 1 is not
		// No.1. Row 2: 10 drops below 0 and is clamped to 0.
		Saved(day, new[] { gauge, 50, 50, 50 }, eventId);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap " + pick);
		Scene.Wait(0.6f);
		Assert.Equal(clamped, EventManager.evMg.mainParam[0]);
		Assert.True(EventManager.evMg.resultFlag);
		Until(() => Manager.mg.sceneId == 30);
		Assert.Equal(ending, EventManager.evMg.resultEndNow);
	}

	// Seen: 10, 20, 30, 50; closed: group 1; day 1 is before event 40; so only 160 is left.
	[Fact]
	public void DrawSkipsClosedGroupsOtherDaysAndSeenEventsThenStartsOver() {
		Saved(0, new[] { 50, 50, 50, 50 }, 10, 20, 30, 50);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap 謝る");
		// The pick in event 10 ends day 1, and the draw appends the one event still open, 160, as
		// the fifth entry.
		Until(() => EventManager.evMg.setEventIdList.Count == 5);
		Assert.Equal(160, EventManager.evMg.setEventIdList[4]);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap SelectBtn0");
		Until(() => EventManager.evMg.setEventIdList.Count != 5);
		// After 160 the day has moved on, so event 40 is no longer too early and is drawn next.
		Assert.Equal(new[] { 10, 20, 30, 50, 160, 40 }, EventManager.evMg.setEventIdList);
		Until(() => Shown("SelectBtn0"));
		Scene.Run("tap SelectBtn0");
		// With every event that can be drawn now seen, the list starts over and holds only the new
		// draw.
		Until(() => EventManager.evMg.setEventIdList.Count == 1);
	}
}
