/*
 * Tests config loading into player prefs, audio volume control, component tuning entries,
 * crash-log reporting and upload, and a few components that only log. Each test runs on the fresh
 * state that GameTest sets up. Helpers build the scene objects and stored assets the test needs.
 * The test then drives frames or timed runs on Host and checks PlayerPrefs, component fields, log
 * lines and the posts GameWebServer recorded. Config tests store the asset before adding
 * ConfigManager, and crash tests point servers at GameWebServer before starting a reporter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using CV = Config.ConfigValue;
using DT = DataChunk.DataType;
using Entry = ComponentTunningList.ObjectCompnent;

public class ConfigTests : GameTest
{
	/// <summary>
	/// Builds one config entry. The default IfNotFound keeps an existing pref (P1.Laps stays 7 in
	/// the first test), while AlwayesOverride replaces it (P1.Name becomes "new").
	/// </summary>
	static CV V (string key, DT type, string value, Config.ChangeType change = Config.ChangeType.IfNotFound)
	{
		return new CV { key = key, type = type, value = value, change = change };
	}

	/// <summary>
	/// Stores a Config carrying the three lists under "configFile", the name ConfigManager is shown
	/// to look up when it is added. It must therefore run before the ConfigManager component is
	/// created.
	/// </summary>
	static void StoreConfig (CV[] common, CV[] config, CV[] prefs)
	{
		Config c = new GameObject ("Config").AddComponent<Config> ();
		c.commonList = new List<CV> (common);
		c.configList = new List<CV> (config);
		c.playerPrefList = new List<CV> (prefs);
		Host.StoreAsset ("configFile", c);
	}

	/// <summary>
	/// The label starts as "stale" with TextKey "Title_key". The first test expects a successful
	/// config load to refresh it to the key text, and the missing-config test expects it to stay
	/// "stale".
	/// </summary>
	static UILabel DynamicLabel ()
	{
		GameObject g = new GameObject ("Title");
		UILabel label = g.AddComponent<UILabel> ();
		g.AddComponent<UILabelDynamic> ().TextKey = "Title_key";
		label.text = "stale";
		return label;
	}

	[Fact]
	public void ConfigManagerAwakeWritesEachListIntoItsProfileAndRefreshesLabels ()
	{
		// The current profile "P1" prefixes configList keys. commonList keys take "Common." and
		// playerPrefList keys take no prefix, as the asserts below check.
		PlayerPrefs.SetString ("CurrentProfile", "P1");
		PlayerPrefs.SetInt ("P1.Laps", 7);
		PlayerPrefs.SetString ("P1.Name", "old");
		StoreConfig (new[] { V ("Speed", DT.FloatType, "1.5") },
			new[] { V ("Laps", DT.IntType, "3"), V ("Name", DT.StringType, "new", Config.ChangeType.AlwayesOverride) },
			new[] { V ("Mode", DT.StringType, "fast") });
		UILabel label = DynamicLabel ();
		new GameObject ("ConfigManager").AddComponent<ConfigManager> ();
		Assert.Equal (1.5f, PlayerPrefs.GetFloat ("Common.Speed"));
		Assert.Equal (7, PlayerPrefs.GetInt ("P1.Laps"));
		Assert.Equal ("new", PlayerPrefs.GetString ("P1.Name"));
		Assert.Equal ("fast", PlayerPrefs.GetString ("Mode"));
		Assert.Equal ("Title_key", label.text);
		// Config.GetInt returns the list value 3, not the pref value 7 left in P1.Laps, so the
		// static getters do not read back from PlayerPrefs.
		Assert.Equal (3, Config.GetInt ("Laps"));
		Assert.Equal (1.5f, Config.GetFloat ("Speed"));
	}

	[Fact]
	public void UnparsableOrMissingConfigValuesAreSkippedTexturesStoredByNameAndListsReadInOrder ()
	{
		// Common.Speed is preset to 2. The AlwayesOverride entry "fast" does not parse as a float,
		// so the pref keeps 2: an unparsable value is skipped rather than written as zero.
		PlayerPrefs.SetFloat ("Common.Speed", 2);
		Texture2D icon = new Texture2D (1, 1);
		icon.name = "car_icon";
		Host.StoreAsset ("icons/car", icon);
		// No CurrentProfile is set here, so configList keys land under "Default.". "K" sits in
		// both the common and config lists, and the lookup below yields the config list's value.
		StoreConfig (new[] { V ("Speed", DT.FloatType, "fast", Config.ChangeType.AlwayesOverride), V ("K", DT.StringType, "common") },
			new[] { V ("Laps", DT.IntType, "3.5"), V ("Icon", DT.TextureType, "icons/car"), V ("Flag", DT.TextureType, "icons/none"), V ("K", DT.StringType, "config") },
			new[] { V ("Only", DT.StringType, "prefs") });
		new GameObject ("ConfigManager").AddComponent<ConfigManager> ();
		Assert.Equal (2f, PlayerPrefs.GetFloat ("Common.Speed"));
		// "3.5" is not an int, so Default.Laps is never written. The texture entry stores the
		// loaded asset's name "car_icon", not its path, and "icons/none" has no asset, so nothing
		// is stored for Flag.
		Assert.False (PlayerPrefs.HasKey ("Default.Laps"));
		Assert.Equal ("car_icon", PlayerPrefs.GetString ("Default.Icon"));
		Assert.False (PlayerPrefs.HasKey ("Default.Flag"));
		Assert.Equal ("config", ConfigManager.config.GetString ("K"));
		Assert.Equal ("prefs", ConfigManager.config.GetString ("Only"));
		// A missing key reads as the empty string. The same "3.5" gives 0 through GetInt but 3.5
		// through GetFloat.
		Assert.Equal ("", ConfigManager.config.GetString ("missing"));
		Assert.Equal (0, Config.GetInt ("Laps"));
		Assert.Equal (3.5f, Config.GetFloat ("Laps"));
	}

	[Fact]
	public void WithoutTheConfigAssetTheErrorIsLoggedAndNothingIsApplied ()
	{
		// No config asset is stored, so adding the manager logs the error, leaves
		// ConfigManager.config null and does not touch the label.
		UILabel label = DynamicLabel ();
		new GameObject ("ConfigManager").AddComponent<ConfigManager> ();
		Assert.True (Logged ("Error", "unable to find config file configFile"));
		Assert.Null (ConfigManager.config);
		Assert.Equal ("stale", label.text);
	}

	/// <summary>
	/// Makes a source whose clip is named "horn", plus a ControlAudioVolume of the given type. When
	/// localized, the AudioLocalization lists only AR, so the clip should be swapped for "AR/horn"
	/// only while AR is the current language.
	/// </summary>
	static AudioSource Sound (ControlAudioVolume.AudioType type, float volume = 1, bool localized = false)
	{
		GameObject g = new GameObject ("Sound");
		AudioSource a = g.AddComponent<AudioSource> ();
		a.volume = volume;
		a.clip = new AudioClip ();
		a.clip.name = "horn";
		g.AddComponent<ControlAudioVolume> ().audioType = type;
		if (localized)
			g.AddComponent<AudioLocalization> ().languageCode = new[] { LanguageCode.AR };
		return a;
	}

	[Fact]
	public void AudioIsScaledByItsTypeVolumeLocalizedInTheListedLanguagesOnlyAndPitchedByTimeScaleWithinMinAndMax ()
	{
		// The saved SFX volume scales each source's own volume: 0.8 × 0.25 gives 0.2 for a, and
		// b's default 1 × 0.25 gives 0.25.
		PlayerPrefs.SetFloat ("SFXVolume", 0.25f);
		AudioClip ar = new AudioClip ();
		Host.StoreAsset ("AR/horn", ar);
		// en is created while the language is still EN, so after a frame it keeps its own clip
		// even though "AR/horn" exists, and it is playing.
		AudioSource en = Sound (ControlAudioVolume.AudioType.SFX, 1, true);
		AudioClip clip = en.clip;
		Host.Frame ();
		Assert.Same (clip, en.clip);
		Assert.True (en.isPlaying);
		// Switching to AR before creating a lets it pick up the stored AR clip. plain has no
		// AudioLocalization, so its clip stays.
		Translations.CurrentLanguage = LanguageCode.AR;
		AudioSource a = Sound (ControlAudioVolume.AudioType.SFX, 0.8f, true);
		// b is a second AudioSource on a's object, and its volume is scaled too.
		AudioSource b = a.gameObject.AddComponent<AudioSource> ();
		AudioSource plain = Sound (ControlAudioVolume.AudioType.SFX);
		clip = plain.clip;
		ControlAudioVolume c = plain.GetComponent<ControlAudioVolume> ();
		c.changePitch = true;
		c.minPitch = 0.8f;
		c.maxPitch = 1.2f;
		// With changePitch, pitch follows Time.timeScale clamped to [minPitch, maxPitch]: 0.9
		// stays 0.9, 0.5 is raised to 0.8 and 2 is cut to 1.2. en has no changePitch and keeps
		// pitch 1.
		Time.timeScale = 0.9f;
		Host.Frame ();
		Assert.Equal (0.2f, a.volume, 4);
		Assert.Equal (0.25f, b.volume, 4);
		Assert.Same (ar, a.clip);
		Assert.True (a.isPlaying);
		Assert.Same (clip, plain.clip);
		Assert.Equal (0.9f, plain.pitch, 4);
		Assert.Equal (1f, en.pitch, 4);
		Time.timeScale = 0.5f;
		Host.Frame ();
		Assert.Equal (0.8f, plain.pitch, 4);
		Time.timeScale = 2;
		Host.Frame ();
		Assert.Equal (1.2f, plain.pitch, 4);
	}

	[Fact]
	public void EachTypeTakesItsOwnSavedVolumeReadOnceAndHalfWhenUnsaved ()
	{
		// SFX 0.3 and Voice 0.7 are saved, while Music has no saved value and gets 0.5.
		PlayerPrefs.SetFloat ("SFXVolume", 0.3f);
		PlayerPrefs.SetFloat ("VoiceVolume", 0.7f);
		AudioSource sfx = Sound (ControlAudioVolume.AudioType.SFX);
		AudioSource music = Sound (ControlAudioVolume.AudioType.Music);
		AudioSource voice = Sound (ControlAudioVolume.AudioType.Voice);
		Host.Frame ();
		// Raising SFXVolume to 0.9 after the first frame does not reach the later SFX source,
		// which still gets 0.3.
		PlayerPrefs.SetFloat ("SFXVolume", 0.9f);
		AudioSource later = Sound (ControlAudioVolume.AudioType.SFX);
		Host.Frame ();
		Assert.Equal (new[] { 0.3f, 0.5f, 0.7f, 0.3f }, new[] { sfx.volume, music.volume, voice.volume, later.volume });
	}

	/// <summary>
	/// The AudioSource sits on "Engine" under "Car", giving the hierarchy path "Car/Engine" that
	/// the tuning entries name.
	/// </summary>
	static AudioSource Engine ()
	{
		GameObject engine = new GameObject ("Engine");
		engine.transform.parent = new GameObject ("Car").transform;
		return engine.AddComponent<AudioSource> ();
	}

	[Fact]
	public void TunningEntryFromTheAssetFindsItsComponentAndReadsAndWritesAFloat ()
	{
		// The stored asset holds one entry. With Host.Editor set before the first Instance access,
		// Instance is a different object from the stored asset, so adding a property to its entry
		// leaves the asset's entry empty.
		ComponentTunningList asset = (ComponentTunningList)ScriptableObject.CreateInstance (typeof (ComponentTunningList));
		asset.objectsComponents.Add (new Entry ("UnityEngine.AudioSource", "Car/Engine"));
		Host.StoreAsset ("componentTunningList", asset);
		AudioSource engine = Engine ();
		engine.pitch = 2;
		Host.Editor = true;
		Assert.NotSame (asset, ComponentTunningList.Instance);
		// getObjectComponent gives the index of the (type, path) pair, and that entry resolves its
		// component to the engine source.
		Entry e = ComponentTunningList.Instance.objectsComponents[ComponentTunningList.getObjectComponent ("UnityEngine.AudioSource", "Car/Engine")];
		Assert.Same (engine, e.component);
		Assert.True (e.addProperty ("pitch"));
		Assert.Empty (asset.objectsComponents[0].propertys);
		// addProperty records the current pitch 2 as init and start value and 3 as end value.
		Assert.Equal (new[] { 2f, 2f, 3f }, new[] { e.propertys[0].initValue, e.propertys[0].startValue, e.propertys[0].endValue });
		// The indexer writes through to the component and reads the value back from it.
		e["pitch"] = 1.5f;
		Assert.Equal (1.5f, engine.pitch);
		Assert.Equal (1.5f, e["pitch"]);
		// Clone makes distinct property objects with the same values but shares the component, and
		// repeated clones keep resolving to the same engine.
		Entry copy = e.Clone ();
		Assert.NotSame (e.propertys[0], copy.propertys[0]);
		Assert.Equal (3f, copy.propertys[0].endValue);
		Assert.Same (engine, copy.component);
		for (int i = 0; i < 10; i++)
			Assert.Same (engine, e.Clone ().component);
	}

	[Fact]
	public void TunningPairsAreListedOnceAndUnaddedPropertiesOrMissingObjectsGiveZero ()
	{
		// The base constructor clears mInstance, so Instance starts empty. An unknown pair gives
		// -1. setObjectComponent returns the new pair's index, or the existing index 0 on a
		// duplicate without adding it again.
		Assert.Empty (ComponentTunningList.Instance.objectsComponents);
		Assert.Equal (-1, ComponentTunningList.getObjectComponent ("AudioSource", "Car/Engine"));
		Assert.Equal (0, ComponentTunningList.setObjectComponent ("AudioSource", "Car/Engine"));
		Assert.Equal (1, ComponentTunningList.setObjectComponent ("AudioSource", "Nowhere"));
		Assert.Equal (0, ComponentTunningList.setObjectComponent ("AudioSource", "Car/Engine"));
		Assert.Equal (1, ComponentTunningList.getObjectComponent ("AudioSource", "Nowhere"));
		AudioSource engine = Engine ();
		// "volume" was never added with addProperty, so reading it gives 0. Writing it logs
		// "property not added" and leaves the source at its default 1, even though "volume"
		// appears in floatProperies.
		Entry e = ComponentTunningList.Instance.objectsComponents[0];
		Assert.Equal (0f, e["volume"]);
		e["volume"] = 0.1f;
		Assert.Equal (1f, engine.volume);
		Assert.True (Logged ("Error", "property not added"));
		Assert.Contains ("volume", e.floatProperies);
		// No object exists at "Nowhere", so the component is null, and a read gives 0 and logs
		// "objetc is null".
		Entry missing = ComponentTunningList.Instance.objectsComponents[1];
		Assert.Null (missing.component);
		Assert.Equal (0f, missing["pitch"]);
		Assert.True (Logged ("Error", "objetc is null"));
	}

	/// <summary>
	/// Adds a CrashReport with the given maxLog and runs 0.2 s of game time before the test logs
	/// anything.
	/// </summary>
	static void Reporter (int maxLog = 100)
	{
		new GameObject ("CrashReport").AddComponent<CrashReport> ().maxLog = maxLog;
		Host.Run (0.2f);
	}

	/// <summary>
	/// Logs the text after depth extra nested calls, so the same message comes from a deeper call
	/// stack.
	/// </summary>
	static void Error (string text, int depth = 0)
	{
		if (depth > 0)
			Error (text, depth - 1);
		else
			Debug.LogError (text);
	}

	/// <summary>
	/// Collects one form field from each recorded post to path, in post order.
	/// </summary>
	static List<string> Sent (string field, string path = "/crashlogs/")
	{
		return GameWebServer.Posts.FindAll (p => p.Path == path).ConvertAll (p => p.Fields[field]);
	}

	[Fact]
	public void AnErrorIsStoredAndPostedOnceToTheCrashLogServer ()
	{
		// The same "boom" logged twice yields a single post with count "0", and the message is
		// also saved under "crash_list". The application field is the value set just above in
		// EncryptedPlayerPrefs.
		MainMenuScene.PointServersHere (0);
		EncryptedPlayerPrefs.SetString ("application", "racing");
		Reporter ();
		Debug.LogError ("boom");
		Host.Run (0.1f);
		Debug.LogError ("boom");
		Host.Run (0.1f);
		GameWebServer.Post post = Assert.Single (GameWebServer.Posts);
		Assert.Equal ("/crashlogs/", post.Path);
		Assert.Equal (new[] { "boom", "Error", "racing", "0" }, new[] { post.Fields["condition"], post.Fields["type"], post.Fields["application"], post.Fields["count"] });
		Assert.Contains ("boom", PlayerPrefs.GetString ("crash_list"));
	}

	[Fact]
	public void RepeatsOfAKnownErrorAreCountedAndPostedAgainAtFiveAndTen ()
	{
		MainMenuScene.PointServersHere (0);
		Reporter ();
		// The loop logs "again" eleven times (i from 0 to 10) with a frame between each. Only
		// counts 0, 5 and 10 produce posts.
		for (int i = 0; i <= 10; i++) {
			Error ("again");
			Host.Frame ();
		}
		Host.Run (0.1f);
		Assert.Equal (new[] { "0", "5", "10" }, Sent ("count"));
	}

	[Fact]
	public void OnlyErrorsAndExceptionsAreKeptUpToMaxLog ()
	{
		MainMenuScene.PointServersHere (0);
		// With maxLog 2, the warning and the plain log are not kept. The exception, posted as
		// "InvalidOperationException: bad", and "first" fill both slots, so "second" is neither
		// posted nor stored. Sorting makes the comparison independent of order.
		Reporter (2);
		Debug.LogWarning ("warn");
		Debug.Log ("log");
		Debug.LogException (new InvalidOperationException ("bad"));
		Error ("first");
		Error ("second", 1);
		Host.Run (0.1f);
		List<string> sent = Sent ("condition");
		sent.Sort ();
		Assert.Equal (new[] { "first", "InvalidOperationException: bad" }, sent);
		Assert.DoesNotContain ("second", PlayerPrefs.GetString ("crash_list"));
	}

	[Fact]
	public void AFailedPostIsKeptAndRetriedAfterARestart ()
	{
		MainMenuScene.PointServersHere (0);
		Reporter ();
		// While Fail is true the post fails and nothing is recorded. After Host.Reset(true) and a
		// new reporter, the kept error is posted at start, and logging "lost" again adds no second
		// post.
		GameWebServer.Fail = true;
		Error ("lost");
		Host.Run (0.1f);
		GameWebServer.Fail = false;
		Assert.Empty (GameWebServer.Posts);
		Host.Reset (true);
		Reporter ();
		Assert.Equal (new[] { "lost" }, Sent ("condition"));
		Error ("lost");
		Host.Run (0.1f);
		Assert.Single (GameWebServer.Posts);
	}

	/// <summary>
	/// Adds a CrashReportUpload, calls the named method by SendMessage and runs 0.2 s so the posts
	/// complete.
	/// </summary>
	static GameObject Uploader (string message)
	{
		GameObject g = new GameObject ("Uploader");
		g.AddComponent<CrashReportUpload> ();
		g.SendMessage (message);
		Host.Run (0.2f);
		return g;
	}

	[Fact]
	public void UploadToServersPostsEveryEngineCrashReportOnceAndRemovesIt ()
	{
		// Each queued engine report is posted to /post_crash.jsp with its text and the "UserId"
		// pref as userID. The report list is emptied, so a second upload posts nothing new.
		PlayerPrefs.SetString ("UserId", "me");
		MainMenuScene.PointServersHere (0);
		Host.QueueCrashReport ("crash A");
		Host.QueueCrashReport ("crash B");
		Uploader ("UploadToServers");
		Assert.Equal (new[] { "crash A", "crash B" }, Sent ("text", "/post_crash.jsp"));
		Assert.Equal (new[] { "me", "me" }, Sent ("userID", "/post_crash.jsp"));
		Assert.True (Logged ("Log", "report uploaded successfully"));
		Assert.Empty (UnityEngine.CrashReport.reports);
		Uploader ("UploadToServers");
		Assert.Equal (2, Sent ("text", "/post_crash.jsp").Count);
	}

	[Fact]
	public void UploadLogsTheReplysErrorOrTheFailedPostAndDropsEmptyReports ()
	{
		// The information server is pointed at a temp folder by file URL, and that folder's
		// post_crash.jsp holds a reply whose Error is "rejected". The test expects that error
		// logged and one of the two queued reports left in the list. The folder is removed once
		// the upload run has finished.
		string dir = Path.Combine (Path.GetTempPath (), "configtests-" + Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (dir);
		File.WriteAllText (Path.Combine (dir, "post_crash.jsp"), "{\"Error\":\"rejected\",\"Message\":\"\"}");
		PlayerPrefs.SetString ("InformationServer", "file://" + dir);
		Host.QueueCrashReport ("crash A");
		Host.QueueCrashReport ("");
		Uploader ("UploadToServers");
		Directory.Delete (dir, true);
		Assert.True (Logged ("Error", "CrashReportUploader : rejected"));
		Assert.Single (UnityEngine.CrashReport.reports);
		MainMenuScene.PointServersHere (0);
		// With the server failing, the failed post is logged with status 500.
		GameWebServer.Fail = true;
		Uploader ("UploadToServers");
		Assert.True (Logged ("Error", "CrashReportUpload : 500"));
	}

	[Fact]
	public void UploadCrashReportToUnityRethrowsReportsIntoTheCrashLogAndRemovesThem ()
	{
		// Each report is logged as an exception "CrashReport -- text". The running reporter
		// catches that and posts it with type "Exception", and the report list is emptied.
		MainMenuScene.PointServersHere (0);
		Reporter ();
		Host.QueueCrashReport ("crash A");
		Uploader ("UploadCrashReportToUnity");
		Assert.True (Logged ("Exception", "CrashReport -- crash A"));
		Assert.Empty (UnityEngine.CrashReport.reports);
		Assert.Equal (new[] { "Exception: CrashReport -- crash A" }, Sent ("condition"));
		Assert.Equal (new[] { "Exception" }, Sent ("type"));
	}

	[Fact]
	public void LanguageSelectionsAndChattingLogWhatTheyLog ()
	{
		// The test checks only the logged lines: three "Not used any more" errors, a "THIS IS
		// USED" error, and a log line for each chatting message.
		GameObject g = new GameObject ("Language");
		g.AddComponent<LanguageSelection> ();
		g.AddComponent<LanguageSelection2> ();
		g.AddComponent<Chatting> ();
		Host.Frame ();
		g.SendMessage ("OnLanguageSelection", "AR");
		g.SendMessage ("UpdateList");
		g.SendMessage ("StartChatting", g);
		g.SendMessage ("CloseChatting", g);
		Assert.Equal (3, logs.FindAll (l => l == "Error: Not used any more").Count);
		Assert.Contains ("Error: THIS IS USED", logs);
		Assert.Contains ("Log: StartChatting", logs);
		Assert.Contains ("Log: CloseChatting", logs);
	}
}
