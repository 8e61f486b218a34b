using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static MainMenuScene;

public class CarTests : GameTest
{
	/// <summary>
	/// Prefix of the flag texture paths; a country code completes it, so Flag + "SA" is the texture
	/// the SA tests expect to see worn.
	/// </summary>
	const string Flag = "theme1/HD/flags/flag_";

	/// <summary>
	/// Adds a T to Go's object for that name and parent and returns the component, so a test can
	/// create and wire a part in one line.
	/// </summary>
	static T Add<T> (string name, Transform parent = null) where T : Component { return Go (name, parent).AddComponent<T> (); }

	/// <summary>
	/// Takes keys and values alternately: Set ("a", "1", "b", "2") writes a = 1, then b = 2. When a
	/// key repeats, the later value is the one kept.
	/// </summary>
	static void Set (params string[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2)
			PlayerPrefsWrapper.SetString (pairs[i], pairs[i + 1]);
	}

	/// <summary>
	/// Reads back through the same wrapper the scripts write through, so an assertion sees what a
	/// script saved.
	/// </summary>
	static string Saved (string key) { return PlayerPrefsWrapper.GetString (key); }

	/// <summary>
	/// Reading material gives the renderer's own copy, which keeps the shared material's property
	/// values, so the texture a script set is the one returned.
	/// </summary>
	static Texture Worn (Component part, string child = null) { return (child == null ? part.transform : part.transform.Find (child)).renderer.material.mainTexture; }

	/// <summary>
	/// Tests compare this name with a resource path, which they expect the loaded texture to carry.
	/// </summary>
	static string WornName (Component part) { return Worn (part).name; }

	/// <summary>
	/// All the motion checks move along x, so a vector needs only that component.
	/// </summary>
	static Vector3 X (float x) { return new Vector3 (x, 0, 0); }

	// Joins a room holding two players, so this player is number 3.
	static void Online ()
	{
		PhotonServer.OpenRoom ("race", 2, 8, null);
		PhotonNetwork.ConnectUsingSettings ("1");
		// The first run lets the connection finish before the join, and the second lets the join
		// land before the test spawns anything.
		Host.Run (0.1f);
		PhotonNetwork.JoinRoom ("race");
		Host.Run (0.1f);
	}

	/// <summary>
	/// The car gets CarControl, Rigidbody, PhotonView, AI4EdyVehiclePhysics and CarLOD, plus the
	/// named children the scripts look up. Paint and windows read their texture from the pref named
	/// after the mesh. The "Racer" asset carries a PrepareRacer with its body and flag meshes set.
	/// Passing flag = false leaves out the flag mesh, so a test can add one after spawning.
	/// </summary>
	static void CarPrefab (bool flag = true)
	{
		GameObject car = Go ("TestCar");
		// The asset is stored first and filled in afterwards; the spawns read it only later,
		// through Resources.Load.
		Host.StoreAsset ("cars/test", car);
		Transform t = car.transform;
		foreach (Type type in new[] { typeof (CarControl), typeof (Rigidbody), typeof (PhotonView), typeof (AI4EdyVehiclePhysics), typeof (CarLOD) })
			car.AddComponent (type);
		foreach (string n in new[] { "Label", "NOS", "CoM", "RacerSeatPosition" })
			Go (n, t);
		Mesh ("cone", t);
		if (flag)
			Mesh ("flag", t);
		foreach (string n in new[] { "paint", "windows" })
			Mesh (n, t).gameObject.AddComponent<SetTextureFromPlayerPref> ().prefName = n;
		Add<AttachPlate> ("plate", t);
		InfoBoard board = Add<InfoBoard> ("InfoBoard", t);
		board.carNameLabel = Label ("car", board.transform);
		board.driverNameLabel = Label ("driver", board.transform);
		board.image = Add<UITextureDynamic> ("image", board.transform);
		Add<Projector> ("Projector_Dirt", t).material = new Material (Shader.Find ("Projector"));
		car.AddComponent<NetworkRigidbody> ();
		GameObject racer = Go ("Racer");
		Host.StoreAsset ("Racer", racer);
		PrepareRacer prep = racer.AddComponent<PrepareRacer> ();
		prep.body = Mesh ("body", racer.transform);
		prep.flag = Mesh ("racerFlag", racer.transform);
	}

	static NetworkRigidbody Spawn (int owner)
	{
		// Load with no type returns the first stored Object under the path, which is the car
		// GameObject itself, so the cast holds. Tests pass 3 for the local player's car after
		// Online, 1 for another player's car, and 0 when offline.
		GameObject car = (GameObject)Object.Instantiate (Resources.Load ("cars/test"));
		car.GetComponent<PhotonView> ().ownerId = owner;
		return car.GetComponent<NetworkRigidbody> ();
	}

	/// <summary>
	/// Stores a plate prefab with area, code and number labels, and a NumbersPlatesPrefabs holder
	/// that points at it for scripts that attach plates.
	/// </summary>
	static void Plates ()
	{
		GameObject plate = Go ("Plate");
		Host.StoreAsset ("plate", plate);
		NumberPlateSetter s = plate.AddComponent<NumberPlateSetter> ();
		s.areaLabel = Label ("area", plate.transform);
		s.codeLabel = Label ("code", plate.transform);
		s.numberLabel = Label ("number", plate.transform);
		Add<NumbersPlatesPrefabs> ("Plates").platePrefab = plate;
	}

	/// <summary>
	/// Joins the plate's label texts in child order: area "B", code "9" and number "456" give
	/// "B9456".
	/// </summary>
	static string PlateText (Component car) { return string.Join ("", Array.ConvertAll (car.GetComponentInChildren<NumberPlateSetter> ().GetComponentsInChildren<UILabel> (), l => l.text)); }

	static string BoardText (Component car)
	{
		// Fields are comma-separated, so an empty image file shows as a trailing comma, as in
		// "cars/test,Ace,".
		InfoBoard b = car.GetComponentInChildren<InfoBoard> ();
		return b.carNameLabel.text + "," + b.driverNameLabel.text + "," + b.image.File;
	}

	// Photon calls RPCs and OnPhotonSerializeView by reflection.
	static void Call (Component c, string method, params object[] args)
	{
		// The method is found by name alone, so it must not be overloaded, and args must match its
		// parameters in order and type.
		c.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke (c, args);
	}

	static object[] Send (NetworkRigidbody car)
	{
		// A writing stream with no message info; the returned array holds the values in the order
		// the car wrote them, which is why the tests read and alter entries by index.
		PhotonStream s = new PhotonStream (true, null);
		Call (car, "OnPhotonSerializeView", s, null);
		return s.ToArray ();
	}

	/// <summary>
	/// Plays the packet back through a reading stream, as a remote copy would receive it.
	/// </summary>
	static void Receive (NetworkRigidbody car, object[] packet) { Call (car, "OnPhotonSerializeView", new PhotonStream (false, packet), null); }

	// The race scene SelectedCar2 wires the saved car into; spawn points at x = 10, 20, 30, 40.
	static SelectedCar2 RaceScene ()
	{
		CarPrefab ();
		Set ("car_body_model", "cars/test");
		Transform points = Go ("spawnPoints").transform;
		// The loop counts from 1, so the first point sits at x = 10 and the fourth at x = 40.
		for (int i = 1; i <= 4; i++)
			Go ("p", points).transform.position = X (10 * i);
		Go ("cars");
		// CarMain and RelayGUIInput share one "MAIN" object, which is where the test later looks
		// for both.
		Go ("MAIN").AddComponent<CarMain> ().gameObject.AddComponent<RelayGUIInput> ();
		Add<RacingSystem> ("racingSystem");
		Add<RacingHUD> ("racingHUD");
		Add<MiniMap> ("Camera", Go ("miniMap").transform);
		// The engine keeps the suit's material and texture under one name.
		Material suit = new Material (Shader.Find ("Diffuse"));
		suit.mainTexture = new Texture2D (1, 1);
		Host.StoreAsset ("suits/red", suit);
		Blank ("suits/red");
		Set ("driver_body_texture", "suits/red");
		// This scene "Racer" is separate from the stored Racer asset; the first test checks that
		// its body wears the suit material's own texture.
		Mesh ("body", Go ("Racer").transform);
		return Add<SelectedCar2> ("Spawner");
	}

	/// <summary>
	/// The spawner is expected to parent its car under "cars", so the first child is the spawned
	/// car.
	/// </summary>
	static GameObject SpawnedCar () { return GameObject.Find ("cars").transform.GetChild (0).gameObject; }

	[Fact]
	public void OfflineTheSavedCarSpawnsAtPointZeroWiredIntoTheRace ()
	{
		RaceScene ();
		// One frame lets the spawner start and place the saved car.
		Host.Frame ();
		GameObject car = SpawnedCar (), rs = GameObject.Find ("racingSystem"), hud = GameObject.Find ("racingHUD");
		CarMain main = GameObject.Find ("MAIN").GetComponent<CarMain> ();
		Assert.Equal (X (10), car.transform.position);
		// The own car's name label is expected to be hidden.
		Assert.False (car.transform.Find ("Label").gameObject.activeSelf);
		Assert.Same (car.GetComponent<CarControl> (), main.Cars[0]);
		Assert.Same (main.Cars[0], main.SelectedCar);
		Assert.Same (car, main.GetComponent<RelayGUIInput> ().CarObject);
		Assert.Same (car, rs.GetComponent<RacingSystem> ().CarObject);
		Assert.Same (car, hud.GetComponent<RacingHUD> ().Car);
		Assert.Same (car, GameObject.Find ("miniMap/Camera").GetComponent<MiniMap> ().target);
		// The scene racer's body wears the very texture inside the stored suit material, while the
		// car's own racer wears a texture named after the path.
		Assert.Same (Resources.Load<Material> ("suits/red").mainTexture, Worn (GameObject.Find ("Racer/body").transform));
		Assert.Equal ("suits/red", WornName (car.GetComponentInChildren<PrepareRacer> ().body));
		Assert.Same (rs, car.GetComponent<OutOfRoadChecking> ().forwardOnOutTo[0]);
		Assert.Same (hud, car.GetComponent<ForwardOnCollision> ().to[0]);
		Assert.NotNull (car.GetComponent<CarSpeedFines> ());
		Assert.Equal (LayerMask.NameToLayer ("miniMap"), car.transform.Find ("cone").gameObject.layer);
	}

	[Fact]
	public void ARemoteCopyTakesTheInputsAndIsPulledToTheProjectedPose ()
	{
		Online ();
		CarPrefab ();
		// Owner 3 is the local player's car after Online; owner 1 is a copy of another player's
		// car.
		NetworkRigidbody mine = Spawn (3), other = Spawn (1);
		Host.Frame ();
		mine.rigidbody.velocity = X (10);
		mine.carControl.motorInput = 0.5f;
		mine.carControl.hazardsOn = true;
		object[] packet = Send (mine);
		Assert.Equal (1, packet[14]);
		Receive (other, packet);
		Assert.Equal (0.5f, other.carControl.motorInput);
		Assert.True (other.carControl.hazardsOn);
		// Once a copy takes inputs from packets, the test expects its AI input to be switched off.
		Assert.False (other.GetComponent<AI4EdyVehiclePhysics> ().applyInput);
		// Worked through: 0.2 is 10 m/s times 0.02 s and 10.2 adds 10 m/s over the further second,
		// so 0.25 × 0.2 + 0.01 × 10.2 = 0.05 + 0.102 = 0.152.
		Host.Frame ();
		// A quarter of the gap to the pose 0.02 s on, plus 1% of the gap to the pose 1 s further.
		Assert.Equal (0.25f * 0.2f + 0.01f * 10.2f, other.rigidbody.velocity.x, 3);
	}

	[Fact]
	public void AFarCopySnapsFreezesWhenSilentAndShortOrStalePacketsKeepOldInputs ()
	{
		Online ();
		CarPrefab ();
		NetworkRigidbody mine = Spawn (3), other = Spawn (1);
		Host.Frame ();
		// Starting the owner 20 units from the copy tests the far-gap case.
		mine.transform.position = X (20);
		mine.rigidbody.velocity = X (10);
		Receive (other, Send (mine));
		// Worked through: the projected pose is 20 + 10 × 0.02 = 20.2, a fifth of that is 4.04,
		// and moving on at 10 m/s for 0.02 s adds 0.2, giving 4.24.
		Host.Frame ();
		// A fifth of the way to (20.2, 0, 0), then on at the reported velocity.
		Assert.Equal (4.24f, other.transform.position.x, 3);
		Assert.Equal (X (10), other.rigidbody.velocity);
		// No packet arrives for 2.1 s; over the next 0.5 s the copy must neither move nor keep any
		// velocity.
		Host.Run (2.1f);
		Vector3 held = other.transform.position;
		Host.Run (0.5f);
		Assert.Equal (held, other.transform.position);
		Assert.Equal (Vector3.zero, other.rigidbody.velocity);
		mine.transform.position = X (60);
		mine.carControl.hazardsOn = true;
		Receive (other, Send (mine));
		Host.Frame ();
		// The larger gap lands the copy exactly on the projected 60 + 0.2, not a fifth of the way
		// there.
		Assert.Equal (60.2f, other.transform.position.x, 3);
		mine.carControl.hazardsOn = false;
		mine.carControl.motorInput = 1;
		List<object> shortPacket = new List<object> (Send (mine));
		// Dropping one entry shortens the packet; the hazards value from the earlier packet stays,
		// while the motor input of 1 is still taken.
		shortPacket.RemoveAt (12);
		Receive (other, shortPacket.ToArray ());
		Assert.True (other.carControl.hazardsOn);
		Assert.Equal (1f, other.carControl.motorInput);
		// Changing these entries makes a packet the test treats as stale, and the motor input must
		// keep its previous value of 1, not take 0.3.
		object[] stale = Send (mine);
		stale[4] = 0.3f;
		stale[13] = -1f;
		stale[14] = 1;
		Receive (other, stale);
		Assert.Equal (1f, other.carControl.motorInput);
	}

	[Fact]
	public void AnOfflineCarGetsThePlayersPlatesFlagAndARacerOutsideTheGarage ()
	{
		CarPrefab ();
		Plates ();
		// All three plate parts are "7", so the plate must read "777".
		NumberPlateSetter.player_Area_plate = NumberPlateSetter.player_code_plate = NumberPlateSetter.player_number_plate = "7";
		Set ("car_CountryCode", "SA");
		Texture2D flag = Blank (Flag + "SA"), suit = Blank ("Body/racerDiff1");
		NetworkRigidbody car = Spawn (0);
		// Offline, owner 0 still counts as mine, yet the component is expected to be disabled.
		Assert.True (car.IsMine && !car.enabled);
		Assert.Equal ("777", PlateText (car));
		PrepareRacer racer = car.GetComponentInChildren<PrepareRacer> ();
		Assert.Same (car.transform.Find ("RacerSeatPosition"), racer.transform.parent);
		Assert.Same (suit, Worn (racer.body));
		Assert.Same (flag, Worn (racer.flag));
		// The car's flag needs 0.6 s of game time before it wears the country's texture.
		Host.Run (0.6f);
		Assert.Same (flag, Worn (car, "flag"));
		// In the MainMenu level, a spawned car is expected to get no racer.
		Host.LoadLevel ("MainMenu");
		Assert.Null (Spawn (0).GetComponentInChildren<PrepareRacer> ());
	}

	[Fact]
	public void OnlineCarsSpawnAtThePlayersPointInGroupTenWithTintedDirt ()
	{
		Online ();
		RaceScene ();
		SceneParameters scene = Add<SceneParameters> ("Scene");
		Host.Frame ();
		GameObject car = SpawnedCar ();
		PhotonView view = car.GetComponent<PhotonView> ();
		// Online, player number 3 lands on the fourth point, x = 40, where offline play used the
		// first.
		Assert.Equal (X (40), car.transform.position);
		Assert.True (view.isMine && view.group == 10);
		Assert.True (car.GetComponent<CarSmoke> () && car.GetComponent<FlameCreator> ());
		// Each ground type spawns a fresh remote copy. On "Road" the dirt projector is hidden;
		// snow and sand tint it with their own colours.
		foreach (string ground in new[] { "Snow", "Sand", "Road" }) {
			scene.parameters = new[] { ground };
			NetworkRigidbody other = Spawn (1);
			Projector pr = other.GetComponentInChildren<Projector> ();
			Host.Frame ();
			Assert.NotNull (other.GetComponent<Lights> ());
			Assert.Equal (ground != "Road", pr.gameObject.activeSelf);
			if (ground != "Road")
				Assert.Equal (ground == "Snow" ? new Color32 (158, 170, 178, 217) : new Color32 (204, 120, 66, 200), (Color32)pr.material.color);
		}
	}

	[Fact]
	public void MultiplayerInfoDressesOnlyTheOwnCar ()
	{
		Online ();
		CarPrefab ();
		PhotonNetwork.playerName = "Player";
		Set ("playerName", "Ace", "car_body_model", "cars/test");
		NetworkRigidbody mine = Spawn (3), other = Spawn (1);
		// Both cars are flagged as players and start the same coroutine, so any difference in the
		// result comes from ownership alone.
		foreach (NetworkRigidbody car in new[] { mine, other }) {
			car.IsPlayer = true;
			car.StartCoroutine (car.SetMultiplayerInfo ());
		}
		Assert.True (mine.IsMine && !other.IsMine);
		// Only the own car takes its name from the "playerName" pref, its id from
		// PhotonNetwork.playerName, and the GravityPull component.
		Assert.Equal ("Ace", mine.name);
		Assert.Equal ("Player", mine.playerId);
		Assert.NotNull (mine.GetComponentInChildren<PrepareRacer> ());
		Assert.Equal ("cars/test,Ace,", BoardText (mine));
		Assert.NotNull (mine.GetComponent<GravityPull> ());
		Assert.Null (other.GetComponent<GravityPull> ());
	}

	[Fact]
	public void ConesAreRecordedOnlyInARoomOfSeveral ()
	{
		CarPrefab ();
		NetworkRigidbody car = Spawn (0);
		// Outside a room, no cone is recorded.
		car.ConeIsCollectedByMe (2);
		Assert.Empty (car.driftOnlineMatch.PlayConeCollected);
		Online ();
		// Of the three calls, the test expects two entries: first a cone collected by me, then one
		// by another player. PlayerCount 3 is the two players in the room plus this one.
		car.ConeIsCollectedByMe (2);
		car.ConeIsCollectedByOther (5);
		car.ConeIsCollectedByMe (1);
		List<DriftOnlineConeCollect> cones = car.driftOnlineMatch.PlayConeCollected;
		Assert.Equal (2, cones.Count);
		Assert.True (cones[0].CollectedByMe && !cones[1].CollectedByMe);
		Assert.Equal (3, cones[1].PlayerCount);
	}

	[Fact]
	public void ARemoteCopyIsSetUpByItsOwnersRpcs ()
	{
		Online ();
		CarPrefab ();
		Plates ();
		Go ("cars");
		RacingSystem rs = Add<RacingSystem> ("racingSystem");
		Texture2D suit = Blank ("suits/blue"), paint = Blank ("paints/red");
		NetworkRigidbody car = Spawn (1);
		// The test expects this init call to mark the copy as a remote player and to reparent it
		// under "cars", with a red cone on the minimap layer.
		Call (car, "receiveInit", 13);
		Assert.True (car.IsPlayer && car.IsMultiplayer && !car.IsMine && !car.IsAI);
		Assert.Equal ("cars", car.transform.parent.name);
		Renderer cone = car.transform.Find ("cone").renderer;
		Assert.Equal (LayerMask.NameToLayer ("miniMap"), cone.gameObject.layer);
		Assert.Equal (Color.red, cone.material.color);
		Assert.Contains (car.gameObject, rs.aiCars);
		Assert.False (car.transform.Find ("NOS").gameObject.activeSelf);
		Call (car, "receiveName", "Rival");
		Call (car, "receiveNumberPlate", "B", "9", "456");
		Call (car, "receiveBoardInfo", "cars/x", "Rival", "img");
		car.InitRacer ("suits/blue", "", "", "");
		// The same texture is sent with two different indices; afterwards the windows wear it and
		// the paint mesh has no texture.
		car.setCarTexture ("paints/red", 1);
		car.setCarTexture ("paints/red", 2);
		Assert.Equal ("Rival", car.name);
		Assert.Equal ("B9456", PlateText (car));
		Assert.Equal ("cars/x,Rival,img", BoardText (car));
		Assert.Same (suit, Worn (car.GetComponentInChildren<PrepareRacer> ().body));
		Assert.Same (paint, Worn (car, "windows"));
		Assert.Null (Worn (car, "paint"));
	}

	[Fact]
	public void NameTagsOnlyOnOthersCarsInFreeOrWatcherMode ()
	{
		Online ();
		CarPrefab ();
		// Stores a "PlayerName" asset with a label child, for the tests to look for under a car's
		// CoM.
		Host.StoreAsset ("PlayerName", Label ("ppname", Go ("PlayerName").transform).transform.parent.gameObject);
		InitializeMultiplayerTimeTrialMode mode = Add<InitializeMultiplayerTimeTrialMode> ("Game");
		PhotonPlayer rival = PhotonNetwork.playerList[0];
		// The player's name is set through reflection.
		typeof (PhotonPlayer).GetProperty ("name").SetValue (rival, "Rival");
		NetworkRigidbody race = Spawn (1), watched = Spawn (1), mine = Spawn (3);
		// The first copy gets its owner before watcher mode is on and the second after it, so only
		// the second should get a name label, which CarLOD also keeps.
		Call (race, "receiveOwner", rival);
		mode.isWatcher = true;
		Call (watched, "receiveOwner", rival);
		Call (mine, "receiveOwner", PhotonNetwork.player);
		Assert.Equal ("Rival", race.playerId);
		Assert.Null (race.transform.Find ("CoM").GetComponentInChildren<UILabel> () ?? mine.transform.Find ("CoM").GetComponentInChildren<UILabel> ());
		UILabel label = watched.transform.Find ("CoM").GetComponentInChildren<UILabel> ();
		Assert.Equal ("Rival", label.text);
		Assert.Same (label, watched.GetComponent<CarLOD> ().playerName);
	}

	[Fact]
	public void FlagRpcsFlyTheCountrysFlagOnceTheCarHasOne ()
	{
		Online ();
		CarPrefab (false);
		Texture2D sa = Blank (Flag + "SA"), ae = Blank (Flag + "AE");
		NetworkRigidbody car = Spawn (1);
		// The country arrives before the car has a flag. The flag mesh added a second later must
		// still get the SA texture within 0.6 s.
		Call (car, "receiveCountry", "SA");
		Host.Run (1);
		Renderer flag = Mesh ("flag", car.transform);
		Host.Run (0.6f);
		Assert.Same (sa, Worn (flag));
		car.country = "AE";
		// Changing the country and flying the flag again sets flagOut and switches the texture to
		// AE.
		car.SetFlagOut ();
		Assert.True (car.carControl.flagOut);
		Host.Run (0.6f);
		Assert.Same (ae, Worn (flag));
	}

	[Fact]
	public void PauseHoldsEvenTheOwnCarAndRpcsReachItsParts ()
	{
		Online ();
		CarPrefab ();
		NetworkRigidbody car = Spawn (3);
		AudioSource stereo = Add<AudioSource> ("extras", car.transform);
		GameObject glass = Go ("glass", stereo.transform);
		stereo.gameObject.AddComponent<FreeWillyWindow> ().glass = glass;
		stereo.gameObject.AddComponent<SlamJam> ();
		Tiger tiger = stereo.gameObject.AddComponent<Tiger> ();
		Host.StoreAsset ("songs/one", new AudioClip ());
		car.transform.position = X (1);
		// While paused, a velocity of 5 must not move the car over 0.2 s.
		Call (car, "receivePause");
		car.rigidbody.velocity = X (5);
		Host.Run (0.2f);
		Assert.Equal (X (1), car.transform.position);
		Call (car, "receiveResume");
		car.rigidbody.velocity = X (5);
		Host.Frame ();
		// After resuming, one 0.02 s frame at 5 m/s moves the car from 1 to 1.1.
		Assert.Equal (1.1f, car.transform.position.x, 3);
		// Each RPC must reach a component on the "extras" child, not on the car's root.
		Call (car, "syncTigerEvent", "roar");
		Assert.Equal (new[] { "roar" }, tiger.Events);
		Call (car, "openWeelyWindow");
		Call (car, "playSlamJam", "songs/one");
		Assert.True (!glass.activeSelf && stereo.isPlaying);
		Call (car, "closeWeelyWindow");
		Call (car, "stopSlamJam");
		Assert.True (glass.activeSelf && !stereo.isPlaying);
	}

	// A bundled driver beside the menu's, reading the bundles that ship with the example.
	static DriverSelector Selector ()
	{
		DriverSelector s = Add<DriverSelector> ("Driver");
		s.bodyMesh = Mesh ("suit", s.transform).gameObject;
		s.loadingLabel = Label ("loading", s.transform);
		// The run gives the selector's bundle time to load before the test reads it.
		Host.Run (0.2f);
		return s;
	}

	// A left click at x pixels across the middle row of the screen.
	static void Click (float x)
	{
		// The button is set up first and then down, so the press starts in this frame.
		Host.SetMouse (new Vector3 (x, 384, 0), false);
		Host.SetMouse (new Vector3 (x, 384, 0), true);
		Host.Frame ();
	}

	[Fact]
	public void MenuBundledDriverLoadsAndClicksOnItCycleAndSave ()
	{
		DriverSelector s = MainMenu ().bundledDriver;
		Host.Run (0.2f);
		Assert.Equal ("loading done", s.loadingLabel.text);
		// Each pass clicks at the left edge, checks the worn and saved suit, then clicks
		// mid-screen. The suits go body_0, body_1, body_0, so the cycle wraps after two.
		foreach (string suit in new[] { "drivers/body_0", "drivers/body_1", "drivers/body_0" }) {
			Click (0);
			Assert.Equal (suit, WornName (s.bodyMesh.transform));
			Assert.Equal (suit, Saved ("driver_body_texture"));
			Click (512);
		}
	}

	[Fact]
	public void BundledSuitsFirstIsSavedSavedShownUnknownFallsBackEmptyListStops ()
	{
		MainMenu ();
		// An empty pref wears the first suit and saves it; a known name is worn as saved. An
		// unknown name falls back to the first suit but is left in the pref. An empty texture list
		// stops with a message.
		Set ("driver_body_texture", "");
		Assert.Equal ("drivers/body_0", WornName (Selector ().bodyMesh.transform));
		Assert.Equal ("drivers/body_0", Saved ("driver_body_texture"));
		Set ("driver_body_texture", "drivers/body_1");
		Assert.Equal ("drivers/body_1", WornName (Selector ().bodyMesh.transform));
		Set ("driver_body_texture", "drivers/gone");
		Assert.Equal ("drivers/body_0", WornName (Selector ().bodyMesh.transform));
		Assert.Equal ("drivers/gone", Saved ("driver_body_texture"));
		// This changes the stored asset itself, so the next Selector reads an empty list.
		Resources.Load<DriverBodyTextures> ("drivers/allBodyTextures").textures = new string[0];
		Assert.Equal ("no drivers found", Selector ().loadingLabel.text);
	}

	static readonly string[] parts = { "body", "face", "helmet", "flag" };

	static void AssertWorn (DriverSelector2 d, string worn)
	{
		// Each character of worn is one part's index in the order body, face, helmet, flag; "1011"
		// expects body_1, face_0, helmet_1, flag_1.
		Transform[] meshes = { d.body, d.face, d.helmet, d.flag };
		for (int i = 0; i < 4; i++)
			Assert.Equal ("drivers/" + parts[i] + "_" + worn[i], WornName (meshes[i]));
	}

	[Fact]
	public void MenuDriverWearsFirstPartsAndChangesCycleWrapSave ()
	{
		DriverSelector2 d = MainMenu ().driver;
		AssertWorn (d, "0000");
		foreach (string worn in new[] { "1111", "0000" }) {
			// One message per part moves each part on by one, so two rounds wrap back to "0000".
			foreach (string change in new[] { "Change", "ChangeFace", "ChangeHelmet", "ChangeFlag" })
				d.SendMessage (change);
			AssertWorn (d, worn);
		}
		d.Change ();
		// Host.Reset (true) restores only what PlayerPrefs.Save last kept, so these checks pass
		// only if the changes were saved and not merely set.
		Host.Reset (true);
		foreach (string part in parts)
			Assert.Equal ("drivers/" + part + (part == "body" ? "_1" : "_0"), Saved ("driver_" + part + "_texture"));
	}

	[Fact]
	public void MenuDriverWearsSavedPartsAndKeepsBodyWhileCarLocked ()
	{
		foreach (string part in parts)
			Set ("driver_" + part + "_texture", "drivers/" + part + "_1");
		Set ("car_body_model", "cars/gold", "cars/gold_locked_status", "true");
		Go ("NextCar").AddComponent<scrollerNextButton> ();
		DriverSelector2 d = MainMenu ().driver;
		AssertWorn (d, "1111");
		// While the saved car is locked, Change leaves the body on body_1 and ChangeFace still
		// moves the face, giving "1011".
		d.Change ();
		d.ChangeFace ();
		AssertWorn (d, "1011");
		Assert.Equal ("drivers/body_1", Saved ("driver_body_texture"));
		Set ("cars/gold_locked_status", "false");
		d.Change ();
		AssertWorn (d, "0011");
	}

	static DriverCustomizer Customizer ()
	{
		Host.StoreAsset ("standardhelmet", Go ("standardhelmet"));
		Host.StoreAsset ("helmets/gold", Add<GhutraAnimation> ("helmets/gold").gameObject);
		DriverCustomizer c = Add<DriverCustomizer> ("Racer");
		c.helmet = Go ("helmetSlot", c.transform).transform;
		c.body = Mesh ("body", c.transform).transform;
		// Three combinations with suits named suits/0 to suits/2; "Body/racerDiff1" is the suit
		// expected before any change.
		c.colorCombinations = new DriverCustomizer.Combination[3];
		for (int i = 0; i < 3; i++) {
			c.colorCombinations[i] = new DriverCustomizer.Combination ();
			c.colorCombinations[i].body_texture = Blank ("suits/" + i).name;
		}
		Blank ("Body/racerDiff1");
		Host.Frame ();
		return c;
	}

	[Fact]
	public void CustomizerDressesSavedHelmetAndSuitChangeCyclesCombos ()
	{
		Set ("driver_helmet_texture", "helmets/gold");
		DriverCustomizer c = Customizer ();
		Transform helmet = c.helmet.GetChild (0);
		Assert.Equal ("helmets/gold", helmet.name);
		// The helmet is a copy named after its path, without the GhutraAnimation that the stored
		// one carries.
		Assert.Null (helmet.GetComponent<GhutraAnimation> ());
		Assert.Equal ("Body/racerDiff1", WornName (c.body));
		// The first Change moves from the default suit to combination 1, and the third wraps back
		// to 0, saving each one.
		foreach (int combo in new[] { 1, 2, 0 }) {
			c.Change ();
			Assert.Equal ("suits/" + combo, WornName (c.body));
			Assert.Equal ("suits/" + combo, Saved ("driver_body_texture"));
		}
	}

	[Fact]
	public void ALockedHelmetFallsBackAndAVerifiedPurchaseRedresses ()
	{
		Set ("driver_helmet_texture", "helmets/gold", "helmets/gold_locked_status", "true");
		DriverCustomizer c = Customizer ();
		// A locked saved helmet falls back to "standardhelmet", which is then saved in its place.
		Assert.Equal ("standardhelmet", c.helmet.GetChild (0).name);
		Assert.Equal ("standardhelmet", Saved ("driver_helmet_texture"));
		Set ("helmets/gold_locked_status", "false", "driver_helmet_texture", "helmets/gold");
		// After unlocking, the purchase callback redresses the helmet with the gold one and leaves
		// only one child in the slot.
		ToggleUnlockButton.OnInAppVerificationComplete ();
		Assert.Equal ("helmets/gold", c.helmet.GetChild (0).name);
		Assert.Equal (1, c.helmet.childCount);
	}

	[Fact]
	public void ClickingADialogObjectWithinRayLengthTurnsBothFaceToFace ()
	{
		// The camera sits at z = -5 and the NPC's box at z = 10, about 15 units away along the
		// click through the screen centre.
		Go ("MainCamera").AddComponent<Camera> ().transform.position = new Vector3 (0, 0, -5);
		Transform npc = Add<BoxCollider> ("npc").transform;
		npc.position = new Vector3 (0, 0, 10);
		npc.gameObject.AddComponent<DialogSystemComponent> ();
		ChatOnClick me = Add<ChatOnClick> ("player");
		me.transform.rotation = Quaternion.Euler (0, 90, 0);
		me.AimSpeed = 5;
		// A ray length of 10 falls short and must leave the NPC unturned; 20 reaches it.
		foreach (float length in new[] { 10f, 20f }) {
			me.rayLength = length;
			Host.SetMouse (Vector3.zero, false);
			Host.SetMouse (new Vector3 (512, 384, 0), true);
			Host.Run (2);
			if (length == 10)
				Assert.Equal (Quaternion.identity, npc.rotation);
		}
		// The turn is gradual at AimSpeed, so the checks allow 5 degrees: the NPC faces back along
		// z and the player faces forward.
		Assert.InRange (Quaternion.Angle (npc.rotation, Quaternion.Euler (0, 180, 0)), 0, 5);
		Assert.InRange (Quaternion.Angle (me.transform.rotation, Quaternion.identity), 0, 5);
	}

	[Fact]
	public void TheCubemapGoesIntoChildMaterialsWithCubeOrTheErrorIsLogged ()
	{
		// Adding "_Cube" to the Reflective shader lets the body mesh, made with that shader,
		// report the property, while the seat's material does not.
		Shader.Find ("Reflective").properties.Add ("_Cube");
		SceneParameters scene = Add<SceneParameters> ("Scene");
		CubemapSetter car = Add<CubemapSetter> ("Car");
		Renderer shiny = Mesh ("body", car.transform, "Reflective"), matt = Mesh ("seat", Go ("inside", car.transform).transform);
		Host.Frame ();
		// With no cubemap in the scene parameters, the first frame is expected to log this error
		// and set nothing.
		Assert.True (Logged ("Error", "cubmap is null"));
		Assert.Null (shiny.material.GetTexture ("_Cube"));
		scene.cubmap = new Cubemap ();
		car.AssignCubemap ();
		Assert.Same (scene.cubmap, shiny.material.GetTexture ("_Cube"));
		Assert.Null (matt.material.GetTexture ("_Cube"));
	}
}
