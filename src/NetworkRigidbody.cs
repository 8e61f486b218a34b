/*
 * Keeps a car's rigidbody and driving inputs in step across a Photon network. The owning client
 * writes pose, velocities, nine input values, its level time and a message counter on each
 * serialization. Other clients read these into m_State and lastCarInput, and FixedUpdate then
 * replays the inputs and pushes the rigidbody toward the extrapolated state. It freezes the car
 * after a pause RPC or when no packet has been accepted for more than two seconds. Awake and Start
 * disable the component when not connected. Awake, SetMultiplayerInfo and the receive RPCs set up
 * racer, flag, plates, roles and owner. The static list `all` holds every instance from Awake
 * until OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkRigidbody : Photon.MonoBehaviour {
	/// <summary>
	/// Values are powers of two, so roles combine as bit flags inside playerType; None (0) means no
	/// role.
	/// </summary>
	public enum PlayerType {
		None = 0,
		Player = 1,
		AI = 2,
		MultiPlayer = 4,
		IsMine = 8
	}
	/// <summary>
	/// Role bit set read and written by the Is* properties; starts at 0, so every role reads false
	/// until set.
	/// </summary>
	int playerType = 0;
	/// <summary>
	/// One accepted snapshot from the owner: timestampCln is local time at receipt, timestampSrv is
	/// the sender's time since level load, and timestampCorrection is half the mismatch between the
	/// two clocks' deltas.
	/// </summary>
	internal struct State {
		internal double timestampCln;
		internal double timestampSrv;
		internal double timestampCorrection;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
	}

	/// <summary>
	/// Debug mirrors of the role bits, refreshed at the top of every FixedUpdate.
	/// </summary>
	public bool IsPlayerDebug;
	public bool IsAIDebug;
	public bool IsMultiplayerDebug;
	public bool IsMineDebug;

	public int networkGroupDebug;

	/// <summary>
	/// Each role is one PlayerType bit of playerType, so a car can hold several roles at once;
	/// receiveInit replaces all bits with the sent value.
	/// </summary>
	public bool IsPlayer {
		get {
			return (playerType & (int)PlayerType.Player) != 0;
		}
		set {
			if (value) {
				playerType |= (int)PlayerType.Player;
			} else {
				// Clearing uses AND with the complement, so other roles survive: playerType 9
				// (Player|IsMine) becomes 8.
				playerType &= ~(int)PlayerType.Player;
			}
		}
	}
	public bool IsAI {
		get {
			return (playerType & (int)PlayerType.AI) != 0;
		}
		set {
			if (value) {
				playerType |= (int)PlayerType.AI;
			} else {
				playerType &= ~(int)PlayerType.AI;
			}
		}
	}
	
	public bool IsMultiplayer {
		get {
			return (playerType & (int)PlayerType.MultiPlayer) != 0;
		}
		set {
			if (value) {
				playerType |= (int)PlayerType.MultiPlayer;
			} else {
				playerType &= ~(int)PlayerType.MultiPlayer;
			}
		}
	}
	
	public bool IsMine {
		get {
			return (playerType & (int)PlayerType.IsMine) != 0;
		}
		set {
			if (value) {
				playerType |= (int)PlayerType.IsMine;
			} else {
				playerType &= ~(int)PlayerType.IsMine;
			}
		}
	}
	
	/// <summary>
	/// Assigning _owner directly skips the setter below, so playerId and the name label are not
	/// updated.
	/// </summary>
	public PhotonPlayer _owner;
	private int oneTimeDone;
	public PhotonPlayer owner {
		get {
			return _owner;
		} set {
			_owner = value;

			// The new value must be non-null, because its name is read at once to fill playerId.
			playerId = _owner.name;

			InitializeMultiplayerTimeTrialMode gameManager = InitializeMultiplayerTimeTrialMode.instance;

			if (gameManager != null){
				// The floating name label is made only in free or watcher mode, and only for cars
				// owned by another player.
				if (gameManager.isFreeMode || gameManager.isWatcher) {
					if (PhotonNetwork.player != this.owner){ // if it is not me; then display other player names.
						GameObject playerNamePrefab = Resources.Load("PlayerName")as GameObject;
						GameObject playerName = null;
						if ( playerNamePrefab != null){
							playerName = (GameObject) Instantiate(playerNamePrefab, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));
							Transform CoM = utiles.findChildByName<Transform>(transform, "CoM", false);
							if(CoM != null) {
								playerName.transform.SetParent(CoM);
								playerName.transform.localPosition = new Vector3(0,0,0);
								playerName.transform.localRotation = new Quaternion(0,0,0,0);

								// The label is searched by name across the whole car hierarchy,
								// which now includes the instance just parented under CoM; CarLOD
								// receives it so it can manage the label.
								UILabel namePrefab = utiles.findChildByName<UILabel>(this.transform, "ppname", false);
								if(namePrefab != null) {
									namePrefab.text = playerId;
									CarLOD carLod = gameObject.GetComponent<CarLOD>();
									if(carLod != null) carLod.playerName = namePrefab;
								}
							}
						}
					}
				}
			}
		}
	}
	public Transform lastConeTransform;


	/// <summary>
	/// Offline, the car is marked as mine and disabled, so neither FixedUpdate nor the network
	/// correction runs.
	/// </summary>
	void Start() {
		if(!Manager.Instance.Release) Debug.Log("start is called for " + myId);
		
		if(!PhotonNetwork.connected) { 
			IsMine = true;
			this.enabled = false;
			return;
		}

		if(carControl == null) carControl = GetComponent<CarControl>();

		Lights l = gameObject.GetComponent<Lights>();
		if(l == null) l = gameObject.AddComponent<Lights>();


		bool isSnow = SceneParameters.ParamExist("Snow");

		bool isSand = SceneParameters.ParamExist("Sand");


		// The dirt projector is switched on only in snow or sand scenes.
		utiles.enableChildrenByName(gameObject.transform, isSnow || isSand, "Projector_Dirt");

		if(isSnow || isSand) {
			Projector pr = utiles.findChildByName<Projector>(gameObject.transform, "Projector_Dirt", false);


			if(pr != null && pr.material != null) {
				// If both parameters exist, the snow tint wins, because sand is only tested in the
				// else branch.
				if(isSnow) {
					pr.material.color = new Color32(158,170,178, 217);
				} else if (isSand) {
					pr.material.color = new Color32(204,120,66, 200);
				}
			}

		}
		// Cached for OnPhotonSerializeView, which turns off AI input on receiving copies; stays
		// null offline because Start returns early.
		ai = GetComponent<AI4EdyVehiclePhysics>();

	}
	public int ConeCollectedDebug;


	/// <summary>
	/// Shared counter handing each connected instance a sequential myId in Awake; offline instances
	/// keep myId 0.
	/// </summary>
	private static int id;
	private int myId;
	/// <summary>
	/// Every instance is added in Awake, connected or not, and removed in OnDestroy.
	/// </summary>
	public static List<NetworkRigidbody> all = new List<NetworkRigidbody>();
	int snowmanBusted = 0;

	int hatsOff = 0;
	public int likes;
	bool freezeByDelay = false;
	Vector3 freezByDelayPos; Quaternion freezByDelayRot;
	int coneCollected = 0;
	int coneSpreeCount = 0;

	double rallyTime = 0;
	public float coneValue = 0;
	[HideInInspector]
	public string playerId;
	public CarControl carControl;
	public string itemCollected = "";
	public int SnowmanBusted {
		get { return snowmanBusted; } 
		set { snowmanBusted = value; }
	}
	public int HatsOff {
		get { return hatsOff; } 
		set { hatsOff = value; }
	}
#region Racing Sync
	public int ConeCollected {
		get { return coneCollected; } 
		set { coneCollected = value; }
	}
	public int ConeSpreeCount {
		get { return coneSpreeCount; } 
		set { coneSpreeCount = value; }
	}
	public double RallyTime {
		get { return rallyTime; } 
		set { rallyTime = value; }
	}
	public float TimeLeft {
		get { return timeLeft; }
		set { timeLeft = value; }
	}
	public DriftOnlineMatch driftOnlineMatch = new DriftOnlineMatch();

	/// <summary>
	/// A record is added only in multiplayer with playerCount above 1; its PlayerCount comes from
	/// the live Photon player list, not from the argument.
	/// </summary>
	public void ConeIsCollectedByMe(int playerCount) {
		if (NetworkLobby.IsMultiplayer ()) {
			DriftOnlineConeCollect driftOnlineCone = new DriftOnlineConeCollect ();
			driftOnlineCone.CollectedByMe = true;
			driftOnlineCone.PlayerCount = PhotonNetwork.playerList.Length;
			if(playerCount > 1) {
				this.driftOnlineMatch.PlayConeCollected.Add (driftOnlineCone);
			}
		}
	}

	/// <summary>
	/// Same as ConeIsCollectedByMe, except that CollectedByMe keeps its default value.
	/// </summary>
	public void ConeIsCollectedByOther(int playerCount) {
		if (NetworkLobby.IsMultiplayer ()) {
			DriftOnlineConeCollect driftOnlineCone = new DriftOnlineConeCollect ();
			driftOnlineCone.PlayerCount = PhotonNetwork.playerList.Length;
			if(playerCount > 1) {
				this.driftOnlineMatch.PlayConeCollected.Add (driftOnlineCone);
			}
		}
	}
#endregion

	void Awake() {
		all.Add(this);

		if(!PhotonNetwork.connected) {

			NumbersPlatesPrefabs npp = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
			if (npp)
			{
				npp.LinkToCar(gameObject, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
			}

			this.enabled = false;
			IsMine = true;

			// Garage scenes get no racer model.
			if(!NetworkChecker.IsGarage(Application.loadedLevelName)) createRacer();
			country = PlayerPrefsWrapper.GetString("car_CountryCode");
			// Country falls back from the car_CountryCode pref to the encrypted Country pref, then
			// to ConfigFile.defaultFlag.
			if(string.IsNullOrEmpty(country)) country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
			// Runs as a coroutine because the flag child may not exist yet; SetFlagTo polls until
			// it does.
			StartCoroutine(SetFlagTo(country));

			string current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture", "Body/racerDiff1");
			string current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture", "standardhelmet");
			string current_flag_texture = "theme1/HD/flags/flag_"+country;

			PrepareRacer prep = gameObject.GetComponentInChildren<PrepareRacer>();
			if( prep != null) prep.Init(current_body_texture, string.Empty, current_helmet_texture, current_flag_texture);
			return;
		}
		
		// Only connected instances consume an id, so ids count networked cars created since the
		// class was loaded.
		myId = NetworkRigidbody.id;
		NetworkRigidbody.id++;
		oneTimeDone = 0;
		carControl = GetComponent<CarControl>();

		plate = gameObject.GetComponentInChildren<AttachPlate>();
		photonView.group = 10;

		gameObject.AddComponent<CarSmoke>();
	}

	/// <summary>
	/// Also adds a FlameCreator component to every networked car instantiated through Photon.
	/// </summary>
	private void OnPhotonInstantiate(PhotonMessageInfo info) {		
		// I am need that because if group is zero then car lights would be lighting to all other players.
		photonView.group = 10;
		this.gameObject.AddComponent<FlameCreator>();
	}

	/// <summary>
	/// Acts only on the owned view; it has a single yield at the end, so all its work runs when the
	/// coroutine starts.
	/// </summary>
	public IEnumerator SetMultiplayerInfo(){
		if(photonView.isMine) {
			IsMine = true;
			// Goes through the owner setter; since the owner is the local player, no name label is
			// made.
			owner = PhotonNetwork.player;
			
			// The IsPlayer bit must be set before this runs, or the name, plates, racer and
			// textures are skipped.
			if(IsPlayer) {
				this.name = PlayerPrefsWrapper.GetString("playerName"); 
			}
			country = PlayerPrefsWrapper.GetString("car_CountryCode");
			if(string.IsNullOrEmpty(country)) country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
			if(IsPlayer) {
				NumbersPlatesPrefabs npp = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
				if (npp)
				{
					npp.LinkToCar(gameObject, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
				}
				createRacer();

				string current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture", "Body/racerDiff1");
				string current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture", "standardhelmet");
				string current_flag_texture = "theme1/HD/flags/flag_"+country;

				PrepareRacer prep = gameObject.GetComponentInChildren<PrepareRacer>();
				if(prep != null) prep.Init(current_body_texture, string.Empty, current_helmet_texture, current_flag_texture);
				else Debug.LogError("PrepareRacer is null");

				foreach(SetTextureFromPlayerPref bodyTexture in gameObject.GetComponentsInChildren<SetTextureFromPlayerPref>()) {
					if(bodyTexture) bodyTexture.LoadLocal();
				}
				Transform infoBoard = transform.FindChild("InfoBoard");
				if(infoBoard != null) {
					string selectedCar = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
					string driverName = PlayerPrefsWrapper.GetString("playerName");
					string playerImage = PlayerPrefsWrapper.GetString("playerImage", string.Empty);
					infoBoard.gameObject.SendMessage("SetCarName", selectedCar,   SendMessageOptions.DontRequireReceiver);
					infoBoard.gameObject.SendMessage("SetDriverName", driverName,   SendMessageOptions.DontRequireReceiver);
					infoBoard.gameObject.SendMessage("SetImageName", playerImage,   SendMessageOptions.DontRequireReceiver);

				}

			}
			// GravityPull is added only if the car does not already have one.
			if(gameObject.GetComponent<GravityPull>() == null)
				gameObject.AddComponent<GravityPull>();
		}
		yield return null;
	}

	[RPC]
	void syncTigerEvent(string eventName) {
		// The Tiger child is found lazily and cached; events are dropped if the car has none.
		if(tiger == null) {
			tiger = gameObject.GetComponentInChildren<Tiger>();
		}
		if(tiger) {
			tiger.Events.Add(eventName);
		}
	}

	[RPC]
	void receiveInit(int playerType)
	{
		// All role bits are replaced by the sender's value, then IsMine is cleared: a sent 9
		// (Player|IsMine) becomes 1 here, so a remote copy never counts as mine.
		this.playerType = playerType;
		IsMine = false;

		GameObject carsFolder = GameObject.Find("cars");
		if(carsFolder) {
			transform.parent = carsFolder.transform;
		}
		
		UIPanel panel = this.transform.GetComponent<UIPanel>();
		if(panel) {
			GameObject.Destroy(panel);
		}
		
		Transform cone = this.transform.FindChild("cone") ;
		if(cone != null) {
			cone.gameObject.layer = LayerMask.NameToLayer("miniMap");
			// The cone gets its own material before the red tint, and is moved to the miniMap
			// layer.
			cone.renderer.material = new Material(cone.renderer.material);
			cone.renderer.material.color = Color.red;
		}
		RacingSystem racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		// On this client, remote cars are listed in RacingSystem.aiCars.
		if(racingSystem != null) racingSystem.aiCars.Add(gameObject);

		Transform nos = this.transform.FindChild("NOS");
		// The NOS child and all its descendants are deactivated on remote copies.
		if(nos)
			nos.gameObject.SetActiveRecursively(false);
	}
	[RPC]
	void receiveOwner(PhotonPlayer owner)
	{
		// Assigns through the owner setter, so playerId and the name label follow.
		this.owner = owner;
	}
	[RPC]
	void receiveName(string name)
	{
		this.name = name;
	}
	[RPC]
	void receiveCountry(string _country)
	{
		country = _country;
		// The flag is swapped once the flag child exists.
		StartCoroutine(SetFlagTo(country));
	}
	[RPC]
	void receiveNumberPlate(string player_Area_plate, string player_code_plate, string player_number_plate) {

		NumbersPlatesPrefabs npp = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
		if (npp)
		{
			npp.LinkToCar(gameObject, player_Area_plate, player_code_plate, player_number_plate);
		}
	}

	/// <summary>
	/// The car needs a RacerSeatPosition child; the prefab's own position, rotation and scale
	/// become the racer's local offsets under the seat.
	/// </summary>
	public void createRacer() {
		Transform racerSeatPosition = this.transform.FindChild("RacerSeatPosition");
		if (racerSeatPosition == null)
		{
			Debug.LogError("Racer seat position not found.");
			return;
		}

		GameObject racer = null;
		GameObject racerPrefab = Resources.Load("Racer") as GameObject;
		if (racerPrefab != null && racerSeatPosition != null) {
			racer = (GameObject)GameObject.Instantiate(racerPrefab, racerPrefab.transform.position, racerPrefab.transform.rotation);
		}

		racer.transform.parent = racerSeatPosition.transform;
		racer.transform.localPosition = racerPrefab.transform.position;
		racer.transform.localRotation = racerPrefab.transform.rotation;
		racer.transform.localScale = racerPrefab.transform.localScale;
	}
	[RPC]
	public void InitRacer(string c_body_t, string c_face_t, string c_helmet_t, string c_flag_t) {
		PrepareRacer prepareRacer = gameObject.GetComponentInChildren<PrepareRacer>();
		if(prepareRacer == null) {
			createRacer();
		}
		prepareRacer = gameObject.GetComponentInChildren<PrepareRacer>();
		prepareRacer.Init(c_body_t, c_face_t, c_helmet_t, c_flag_t);
	}

	[RPC]
	public void setCarTexture(string text, int index) {
		//body, windows, lights
		SetTextureFromPlayerPref[] sets = gameObject.GetComponentsInChildren<SetTextureFromPlayerPref>();
		// Indices outside the found components are ignored; the order follows
		// GetComponentsInChildren.
		if(index < 0 || index >= sets.Length) return;
		sets[index].doSet(text);
	}

	[RPC]
	void receiveBoardInfo(string selectedCar, string driverName, string playerImage) {
			Transform infoBoard = transform.FindChild("InfoBoard");
			if(infoBoard != null) {
				infoBoard.gameObject.SendMessage("SetCarName", selectedCar,   SendMessageOptions.DontRequireReceiver);
				infoBoard.gameObject.SendMessage("SetDriverName", driverName,   SendMessageOptions.DontRequireReceiver);
				infoBoard.gameObject.SendMessage("SetImageName", playerImage,   SendMessageOptions.DontRequireReceiver);

			}
	}

	/// <summary>
	/// These flags only reach other clients through the next OnPhotonSerializeView write; nothing
	/// here clears them.
	/// </summary>
	public void SetHonkHorn() {
		carControl.honkHorn = true;
	}

	public void SetFlagOut() {
		carControl.flagOut = true;
		StartCoroutine(SetFlagTo(country));
	}

	public void SetLightsOn() {
		carControl.lightsOn = true;
	}

	public void SetHazardsOn() {
		carControl.hazardsOn = true;
	}

	/// <summary>
	/// Polls every 0.5 s until a "flag" child appears, then gives its SkinnedMeshRenderer a new
	/// unlit material with the flag texture for _flag.
	/// </summary>
	IEnumerator SetFlagTo(string _flag)
	{
		Transform flag = null;
		while(flag == null) {
			yield return new WaitForSeconds(0.5f);
			flag = utiles.findChildByName<Transform>(this.transform, "flag", false);
		}
		SkinnedMeshRenderer carflagMesh = flag.GetComponent<SkinnedMeshRenderer>();
		
		var flagMat = new Material(Shader.Find("Unlit/Texture"));
		Texture2D t2d = (Texture2D)Resources.Load( "theme1/HD/flags/flag_" + _flag , typeof(Texture2D) );
		flagMat.mainTexture = t2d;
		
		if(flagMat != null && carflagMesh != null) {
			carflagMesh.renderer.material = flagMat;
		}
	}

	[RPC]
	void receiveFlag(string data) {

	}
	
	public void Pause() {
	}
	
	[RPC]
	void receivePause() {
		// Records the current local pose; FixedUpdate holds the car there with zero velocity until
		// receiveResume clears freez.
		this.freez = true;
		this.freezPos = this.transform.localPosition;
		this.freezRot = this.transform.localRotation;
	}
	
	public void Resume() {
	}
	[RPC]
	void receiveResume() {
		this.freez = false;
	}
	
	/// <summary>
	/// Forwards to any FireToggle method on this object's components; none is required.
	/// </summary>
	[RPC]
	private void fireToggle(){
		gameObject.SendMessage("FireToggle", SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// Pause state from receivePause; FixedUpdate checks it before the ownership test, so it also
	/// freezes the owned car.
	/// </summary>
	private bool freez = false;
	private Vector3 freezPos;
	private Quaternion freezRot;
	private AI4EdyVehiclePhysics ai;
	[HideInInspector]
	public string country;
	
	/// <summary>
	/// Copy of the last accepted inputs; OnPhotonSerializeView fills it and FixedUpdate replays it.
	/// </summary>
	internal struct CarInput {
		internal float motorInput;
		internal float steerInput;
		internal int gearInput;
		internal float brakeInput;
		internal float handbrakeInput;
		internal bool flagOut;
		internal bool honkHorn;
		internal bool lightsOn;
		internal bool hazardsOn;
	}

	internal CarInput lastCarInput = new CarInput();
	private State m_State;
	private State m_PrevState;
	
	/// <summary>
	/// m_HasState turns true on the first accepted packet; until then FixedUpdate leaves remote
	/// cars alone.
	/// </summary>
	private bool m_HasState;
	private bool m_HasPrevState;
	/// <summary>
	/// m_msgCount rises before each write, so the first packet carries 1; m_lastMsg is the counter
	/// of the last accepted packet.
	/// </summary>
	private int m_msgCount = 0;
	private int m_lastMsg = 0;
	AttachPlate plate;

	public bool sendVel = true;
	/// <summary>
	/// Exposed through TimeLeft; starts at 30.
	/// </summary>
	private float timeLeft = 30f;
	public bool sparkFlag = true;
	private List<AudioSource> allPlayedAudio = new List<AudioSource>();
	private bool visible = true;

	
	/// <summary>
	/// Runs on the owner when writing and on other clients when reading; the read order must match
	/// the write order exactly.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			//Network player, sending in others
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;

			Vector3 vel = rigidbody.velocity;
			Vector3 angVel = rigidbody.angularVelocity;

			// Write order: position, velocity, rotation, angular velocity, nine inputs, time,
			// counter — 15 values in all.
			stream.Serialize(ref pos);
			stream.Serialize(ref vel);
			stream.Serialize(ref rot);
			stream.Serialize(ref angVel);

			float motorInput = carControl.motorInput;
			float steerInput = carControl.steerInput;
			int gearInput = carControl.gearInput;
			float brakeInput = carControl.brakeInput;
			float handbrakeInput = carControl.handbrakeInput;
			bool flagOut = carControl.flagOut;
			bool honkHorn = carControl.honkHorn;
			bool lightsOn = carControl.lightsOn;
			bool hazardsOn = carControl.hazardsOn;

			stream.Serialize(ref motorInput);
			stream.Serialize(ref steerInput);
			stream.Serialize(ref gearInput);
			stream.Serialize(ref brakeInput);
			stream.Serialize(ref handbrakeInput);
			stream.Serialize(ref flagOut);
			stream.Serialize(ref honkHorn);
			stream.Serialize(ref lightsOn);
			stream.Serialize(ref hazardsOn);

			m_msgCount++;

			float time = Time.timeSinceLevelLoad;

			stream.Serialize(ref time);
			stream.Serialize(ref m_msgCount);
		}else {

			
			//Receiving player 
			if(ai) ai.applyInput = false;



			Vector3 pos = Vector3.zero;
			Vector3 vel = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			Vector3 angVel = Vector3.zero;

			stream.Serialize(ref pos);
			stream.Serialize(ref vel);
			stream.Serialize(ref rot);
			stream.Serialize(ref angVel);

			// Inputs are read straight into carControl; the skip branch below puts the previous
			// ones back.
			stream.Serialize(ref carControl.motorInput);
			stream.Serialize(ref carControl.steerInput);
			stream.Serialize(ref carControl.gearInput);
			stream.Serialize(ref carControl.brakeInput);
			stream.Serialize(ref carControl.handbrakeInput);
			stream.Serialize(ref carControl.flagOut);
			stream.Serialize(ref carControl.honkHorn);
			stream.Serialize(ref carControl.lightsOn);

			// The hazard flag is read only when the stream holds all 15 values the writer sends;
			// otherwise hazardsOn keeps its value.
			if(stream.Count == 15) {
				stream.Serialize(ref carControl.hazardsOn);
			}

			float time = Time.timeSinceLevelLoad;

			// Reading replaces the local time with the sender's timeSinceLevelLoad.
			stream.Serialize(ref time);

			int msgCount = 0;
			stream.Serialize(ref msgCount);
			// The skip check runs only when a state already exists and the packet carries a counter;
			// a packet from before the last one, by time or counter, is skipped.
			if(m_HasState && msgCount != 0) {
				// A stored sender time of 10.4 with an incoming 10.3, or a counter of 41 after 42,
				// is skipped without touching m_State.
				if(m_State.timestampSrv > time || msgCount < m_lastMsg) {
					Debug.Log("skip package");
					carControl.motorInput = lastCarInput.motorInput;
					carControl.steerInput = lastCarInput.steerInput;
					carControl.gearInput = lastCarInput.gearInput;
					carControl.brakeInput = lastCarInput.brakeInput;
					carControl.handbrakeInput = lastCarInput.handbrakeInput;
					carControl.flagOut = lastCarInput.flagOut;
					carControl.honkHorn = lastCarInput.honkHorn;
					carControl.lightsOn = lastCarInput.lightsOn;
					carControl.hazardsOn = lastCarInput.hazardsOn;
					return;
				}
			}
			m_lastMsg = msgCount;

			lastCarInput.motorInput = carControl.motorInput;
			lastCarInput.steerInput = carControl.steerInput;
			lastCarInput.gearInput = carControl.gearInput;
			lastCarInput.brakeInput = carControl.brakeInput;
			lastCarInput.handbrakeInput = carControl.handbrakeInput;
			lastCarInput.flagOut = carControl.flagOut;
			lastCarInput.honkHorn = carControl.honkHorn;
			lastCarInput.lightsOn = carControl.lightsOn;
			lastCarInput.hazardsOn = carControl.hazardsOn;


			// A counter of 0 still reaches this point and is stored like any other packet.
			m_State.timestampCln = Time.timeSinceLevelLoad;
			m_State.timestampSrv = time;
			m_State.pos = pos;
			m_State.velocity = vel;
			m_State.rot = rot;
			m_State.angularVelocity = angVel;
			if(m_HasPrevState) {
				// With sender times 10.0 then 10.1 and local receipt times 20.0 then 20.14, this
				// gives (0.1 − 0.14) / 2 = −0.02. The first packet keeps 0.
				m_State.timestampCorrection = ((m_State.timestampSrv - m_PrevState.timestampSrv) - (m_State.timestampCln - m_PrevState.timestampCln))/2.0;
			}


			// The copy includes the new correction, so the next packet measures its deltas against
			// this one.
			m_PrevState = m_State;


			m_HasPrevState = true;
			m_HasState = true;



		}

	}

	public double m_InterpolationBackTime = 0.2;
	public double m_ExtrapolationLimit = 0.5;

	/// <summary>
	/// The order matters: pause freeze first, then owned cars leave, then the stale freeze, and
	/// only then input replay and correction.
	/// </summary>
	void FixedUpdate() {

		IsPlayerDebug = IsPlayer;
		IsAIDebug = IsAI;
		IsMineDebug = IsMine;
		IsMultiplayerDebug = IsMultiplayer;
		ConeCollectedDebug = coneCollected;
		networkGroupDebug = photonView.group;
		if(freez) {
			transform.localPosition = freezPos;
			transform.localRotation = freezRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			return;
		}
		if(photonView.isMine) return;
		if(!m_HasState) return;
		// More than 2 s since the last accepted packet: the pose is recorded and velocities are
		// zeroed. This frame ends here.
		if(!freezeByDelay && Time.timeSinceLevelLoad - m_State.timestampCln > 2) {
			freezeByDelay = true;
			Debug.Log("freezeByDelay");
			freezByDelayPos = this.rigidbody.position;
			freezByDelayRot = this.rigidbody.rotation;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			return;
		}
		// The car stays pinned until a newer packet makes the age 2 s or less, then snaps to that
		// state's pose and velocities.
		if(freezeByDelay) {
			transform.localPosition = freezByDelayPos;
			transform.localRotation = freezByDelayRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			if(Time.timeSinceLevelLoad - m_State.timestampCln > 2) {
				
			} else {
				freezeByDelay = false;
				transform.localPosition =  m_State.pos;
				transform.localRotation =  m_State.rot;
				rigidbody.velocity = m_State.velocity;
				rigidbody.angularVelocity = m_State.angularVelocity;
			}
			return;
		}
		
		// Replays the last inputs each step, so the car's own physics keeps driving between
		// packets.
		carControl.motorInput = lastCarInput.motorInput;
		carControl.steerInput = lastCarInput.steerInput;
		carControl.gearInput = lastCarInput.gearInput;
		carControl.brakeInput = lastCarInput.brakeInput;
		carControl.handbrakeInput = lastCarInput.handbrakeInput;
		carControl.flagOut = lastCarInput.flagOut;
		carControl.honkHorn = lastCarInput.honkHorn;
		carControl.lightsOn = lastCarInput.lightsOn;
		carControl.hazardsOn = lastCarInput.hazardsOn;


		// Extrapolates the remote position: pos (0,0,0), velocity (10,0,0), age 0.1 s and
		// correction −0.02 give (0.8,0,0). posP is the local position one fixed step ahead.
		Vector3 posS = m_State.pos + m_State.velocity * (float)((Time.timeSinceLevelLoad - m_State.timestampCln) + m_State.timestampCorrection);
		Vector3 posP = rigidbody.position + rigidbody.velocity * Time.fixedDeltaTime;
		// p2 and posS2 project the local and remote positions about one second further, for a
		// weaker long-range pull.
		Vector3 p2 = rigidbody.position + rigidbody.velocity;
		Vector3 posS2 = m_State.pos + m_State.velocity * (float)((Time.timeSinceLevelLoad - m_State.timestampCln) + (m_State.timestampCorrection + 1));

		// acc takes back a quarter of the short-range error: posP (1,0,0) against posS (0.8,0,0)
		// gives (−0.05,0,0). acc2 adds 1% of the one-second gap.
		Vector3 acc = ((posP - posS)*-0.25f);
		Vector3 acc2 = (posS2 - p2) * 0.01f;
		
		
		
		Vector3 pC = posS - rigidbody.position;
		// An error beyond 5 units skips forces. The pose moves a fraction fixedDeltaTime×10 toward
		// the target (0.2 at a 0.02 s step), and the received velocities are copied in.
		if(pC.magnitude > 5) {
			transform.localPosition = Vector3.Slerp(this.rigidbody.position, posS, Time.fixedDeltaTime*10);
			Quaternion q1 = m_State.rot;
			Quaternion q2 = Quaternion.Euler(transform.localEulerAngles);
			rigidbody.rotation = Quaternion.Slerp(q2, q1, Time.fixedDeltaTime*10);
			rigidbody.velocity = m_State.velocity;
			rigidbody.angularVelocity = m_State.angularVelocity;
			
			return;
		}
		
		rigidbody.AddForce( acc + acc2 , ForceMode.VelocityChange);
		
		
		Quaternion angP = m_State.rot;
		Quaternion angPCur =  Quaternion.Euler(transform.localEulerAngles);
		
		
		// One-step rotations from each side's angular velocity; rotError compares the remote and
		// local predictions.
		Quaternion remoteStepRot = Quaternion.Euler( m_State.angularVelocity * Time.fixedDeltaTime);
		Quaternion rotS = angP * remoteStepRot;
		
		Quaternion localStepRot = Quaternion.Euler( rigidbody.angularVelocity * Time.fixedDeltaTime);
		Quaternion rotP = angPCur * localStepRot;
		Quaternion rotError =  Quaternion.Inverse(rotS) * rotP ;
		Vector3 euler = rotError.eulerAngles;
		
		// Euler angles come back in 0–360, so values above 180 are shifted to −180..180 before
		// their size is judged.
		if (euler.x > 180) 
		{
			euler.x -= 360;
		}
		if (euler.y > 180) 
		{
			euler.y -= 360;
		}
		if (euler.z > 180) 
		{
			euler.z -= 360;
		}
		// Pitch and roll are dropped, so the 45-degree test below measures yaw error only.
		euler.z = euler.x = 0;
		
		// Both sides are projected nine steps ahead, so the torque reacts to where the rotations
		// are heading.
		Quaternion remotePredictedRot =  angP * 
			remoteStepRot * remoteStepRot * remoteStepRot * remoteStepRot * remoteStepRot * remoteStepRot * remoteStepRot *
				remoteStepRot * remoteStepRot;//predict rotation
		
		
		
		Quaternion localPredictedRot =  angPCur*
			localStepRot * localStepRot * localStepRot * localStepRot * localStepRot * localStepRot * localStepRot *
				localStepRot * localStepRot;//predict angle
		
		Quaternion predictedRotError =  Quaternion.Inverse(remotePredictedRot) * localPredictedRot;
		Vector3 euler1 = predictedRotError.eulerAngles;
		
		if (euler1.x > 180) 
		{
			euler1.x -= 360;
		}
		if (euler1.y > 180) 
		{
			euler1.y -= 360;
		}
		if (euler1.z > 180) 
		{
			euler1.z -= 360;
		}
		
		bool largeTilt = false;
		
		// Roll and pitch errors under 25 degrees are dropped; above that, largeTilt forces the
		// direct Slerp path instead of torque.
		if (Mathf.Abs(euler1.z) < 25) 
		{
			euler1.z = 0;
		}
		else 
		{
			largeTilt = true;
		}
		if (Mathf.Abs(euler1.x) < 25) 
		{
			euler1.x = 0;
		}
		else 
		{
			largeTilt = true;
		}
		// Each remaining degree of error gives −0.007 angular velocity change: a 10-degree yaw
		// error gives −0.07 on y.
		Vector3 r2 = euler1 * -0.007f;
		// A one-step yaw error over 45 degrees, or a large tilt, turns the car toward the received
		// rotation by fixedDeltaTime×2 per step instead of applying torque.
		if(euler.magnitude > 45 || largeTilt)
		{
			rigidbody.rotation = Quaternion.Slerp(angPCur, angP, Time.fixedDeltaTime*2);
		}
		else
		{
			rigidbody.AddTorque( r2, ForceMode.VelocityChange);

		}
		
	}
	
	void OnDestroy() {
		NetworkRigidbody.all.Remove(this);
	}
	
	private void hide() {

		
	}
	
	private void show() {

		
	}

	/// <summary>
	/// The FreeWillyWindow child is found on first use and cached in weelyWindow.
	/// </summary>
	[RPC]
	void openWeelyWindow() {
		if(weelyWindow == null) weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();
		weelyWindow.OpenWindow();
	}

	[RPC]
	void closeWeelyWindow() {
		if(weelyWindow == null) weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();
		weelyWindow.CloseWindow();
	}

	/// <summary>
	/// The SlamJam child is found on first use and cached; stopSlamJam shares the cache.
	/// </summary>
	[RPC]
	void playSlamJam(string songname) {
		if(slamJam == null) slamJam = gameObject.GetComponentInChildren<SlamJam>();
		slamJam.PlaySong(songname);
	}
	

	[RPC]
	void stopSlamJam() {
		if(slamJam == null) slamJam = gameObject.GetComponentInChildren<SlamJam>();
		slamJam.StopSong();
	}

	private FreeWillyWindow weelyWindow;
	private SlamJam slamJam;

	PlateData plateData = new PlateData();

	Tiger tiger = null;
}
