/*
 * Central game object that owns the player's ship, the current mission and one active screen
 * object at a time. Start loads the ship from the current save slot or begins a new game. Each
 * screen method (Port, Market, Shipyard, Buy, Upgrade, Sail, Map) destroys the previous screen and
 * instantiates the matching prefab, wired back to this controller and the ship. Ship events such
 * as port entry, hits, firing and destruction arrive here and are passed to the mission or the
 * active screen. Static helpers scale GUI drawing to a 640-unit-high virtual screen.
 */
using System;
using UnityEngine;

/// <summary>
/// Класс описывает логику всей игры.
/// </summary>
public class Controller : MonoBehaviour
{
	public Ship ship;
	public Port port;
	
	/// <summary>
	/// Prefabs
	/// </summary>
	public Ship sourceShip;
	
	/// <summary>
	/// Вид в режиме плавания
	/// </summary>
	public ControllerSail sourceSail;
	
	/// <summary>
	/// Вид в режиме навигации по карте
	/// </summary>
	public ControllerMap sourceMap;
	
	/// <summary>
	/// Вид при прибытии в порт
	/// </summary>
	public ControllerPort sourcePort;
	
	/// <summary>
	/// Вид при управлении магазином
	/// </summary>
	public ControllerMarket sourceMarket;
	
	/// <summary>
	/// Вид при управлении верфью
	/// </summary>
	public ControllerShipyard sourceShipyard;
	
	/// <summary>
	/// Вид при покупке корабля
	/// </summary>
	public ControllerBuy sourceBuy;
	
	/// <summary>
	/// Вид при улучшении корабля
	/// </summary>
	public ControllerUpgrade sourceUpgrade;
	
	/// <summary>
	/// Skin to be used in all controllers
	/// </summary>
	public GUISkin skin;
	
	/// <summary>
	/// Текстуры
	/// </summary>
	public Texture textureQuest;
	public Texture textureYes;
	public Texture textureNo;
	
	/// <summary>
	/// Звуковые эффекты
	/// </summary>
	public AudioClip audioTap;
	public AudioClip audioBonus;
	
	public Mission missionStartBattle;
	public Mission missionExplore;
	
	/// <summary>
	/// The single active screen object; each screen method destroys it before replacing it.
	/// </summary>
	GameObject state;
	Mission mission;
	
	/// <summary>
	/// Passes the full screen rect through GUIHelper.Scale with factor 640 / screen height,
	/// matching the 640-unit-high space used by GuiMatrix.
	/// </summary>
	public static Rect bounds  { 
		get { 
			return GUIHelper.Scale(new Rect(0, 0, Screen.width, Screen.height), 640/(float)Screen.height); 
		} 
	}
	
	public static void ChangeOrientation ()
	{
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}

	/// <summary>
	/// Scales the GUI so that 640 units span the screen height; on a 1280x960 screen, r is 1.5.
	/// </summary>
	public static Matrix4x4 GuiMatrix()
	{
		float r = Screen.height / 640.0f;
		return Matrix4x4.identity * Matrix4x4.Scale( new Vector3( r, r, 1) );
	}
	
	/// <summary>
	/// Converts viewport fractions to GUI units under GuiMatrix. On 1280x960, r is 1.5, so (1, 1)
	/// gives about (853, 640); y = 1 always maps to 640.
	/// </summary>
	public static Vector2 GuiFromViewport(float x, float y)
	{
		float r = Screen.height / 640.0f;
		return new Vector2(Screen.width * x / r,
		                   Screen.height * y / r);
	}

	public static void GuiProgress(Rect rect, float value, Texture tex) {
		rect.width *= value;
		GUI.DrawTexture(rect, tex, ScaleMode.StretchToFill);
	}
	
#region Serialization

	/// <summary>
	/// Stores the ship's objectID under shipObjectID before the ship's own fields, so Decode can
	/// pick the prefab before restoring state.
	/// </summary>
	public void Encode(Coder coder)
	{
		coder.Encode("shipObjectID", ship.objectID);
		ship.Encode(coder);
    }
	
    public void Decode(Coder coder)
    {
		string shipObjectID = coder.DecodeString("shipObjectID");
		print("shipObjectID");
		
		Ship source = World.GetShipPrefab(shipObjectID);
		if (source != null)
		{
			ship = (Ship)Instantiate(source);
			ship.Decode(coder);
		}
    }
	
	/// <summary>
	/// Does nothing unless both a ship and a port exist; the slot title is the port title plus the
	/// current month and day.
	/// </summary>
	public void Save(Port port)
	{
		if (ship != null && port != null)
		{
			Coder coder = new Coder();
			Encode(coder);
			
			string data = Coder.Serialize(coder);
			
			Game.SetSlotData(Game.Instance.slot, data);
			Game.SetSlotTitle(Game.Instance.slot, 
			                  String.Format("{0} {1:MMM-dd}", 
			              		port.title, 
			              		System.DateTime.Now)); 
		}
	}
	
	/// <summary>
	/// When the slot has no data, Deserialize returns null and ship is left unchanged, which lets
	/// Start fall back to a new game.
	/// </summary>
	public void Load()
	{
		string data = Game.GetSlotData(Game.Instance.slot);
	
		Coder coder = Coder.Deserialize(data);
		if (coder != null)
		{
			Decode(coder);
		}
	}
#endregion
	
	/// <summary>
	/// Unlinks the old ship from this controller. Then it removes ShipAI from the new ship, clears
	/// peace, sets harvest and group 2, and links the ship here; passing null only releases the
	/// current ship.
	/// </summary>
	public void SetShip(Ship value)
	{
		if (ship)
		{
			ship.controller = null;	
		}
		ship = value;
		if (ship)
		{
			Destroy(ship.GetComponent<ShipAI>());
			ship.peace = false;
			ship.harvest = true;
			ship.controller = this;
			ship.group = 2;
		}
	}

	void Start()
	{
		Load();
		
		if (ship == null)
		{
			BeginNewGame();
		}
		else
		{
			SetShip(ship);
			StartExploreMission();
		}
	}
	
	public void PlayBonus()
	{
		Game.PlayClipAtPoint(audioBonus, Vector3.zero);
	}
	
	public void Tap()
	{
		Game.PlayClipAtPoint(audioTap, Vector3.zero);
	}
	
	/// <summary>
	/// Calls OnMissionExit on the current mission only when a different one replaces it, so setting
	/// the same mission again changes nothing.
	/// </summary>
	public void SetMission(Mission newMission)
	{
		if (mission && mission != newMission)
		{
			mission.OnMissionExit();
		}
		mission = newMission;
	}
	
    /// <summary>
    /// Always exits the current mission, then instantiates a copy of the source, parents it under
    /// this controller and starts it.
    /// </summary>
    public void StartMission (Mission missionSource) 
	{
		if (mission)
		{
			mission.OnMissionExit();
		}
		mission = null;

		if (missionSource != null)
		{
			Mission m = (Mission)Instantiate(missionSource);
			m.controller = this;
			m.transform.parent = transform;
			mission = m;
		}
		
		mission.MissionStart();
	}
	
	public void StartExploreMission()
	{
		StartMission(missionExplore);
	}
	
	public void BeginNewGame()
	{
		Mission m = (Mission)Instantiate(missionStartBattle);
		SetShip((Ship)Instantiate(sourceShip, m.transform.position, Quaternion.identity));
	}

	
	public void Port(Port port)
	{
		Save(port);
		
		Destroy(state);
		ControllerPort s = (ControllerPort)Instantiate(sourcePort);
		s.controller = this;
		s.ship = ship;
		s.port = port;
		s.transform.position = new Vector3(0, 0, 0);
		s.transform.parent = transform;
		state = s.gameObject;
	}
	
	public void Market(Port port)
	{
		Destroy(state);
		ControllerMarket s = (ControllerMarket)Instantiate(sourceMarket);
		s.controller = this;
		s.ship = ship;
		s.port = port;
		s.transform.position = new Vector3(0, 0, 0);
		s.transform.parent = transform;
		state = s.gameObject;
	}
	
	public void Shipyard(Port port)
	{
		Destroy(state);
		ControllerShipyard s = (ControllerShipyard)Instantiate(sourceShipyard);
		s.controller = this;
		s.ship = ship;
		s.port = port;
		s.transform.position = new Vector3(0, 0, 0);
		s.transform.parent = transform;
		state = s.gameObject;
	}
	
	public void Buy(Port port)
	{
		Destroy(state);
		ControllerBuy s = (ControllerBuy)Instantiate(sourceBuy);
		s.controller = this;
		s.ship = ship;
		s.port = port;
		s.transform.position = new Vector3(0, 0, 0);
		s.transform.parent = transform;
		state = s.gameObject;
	}
	
	public void Upgrade(Port port)
	{
		Destroy(state);
		ControllerUpgrade s = (ControllerUpgrade)Instantiate(sourceUpgrade);
		s.controller = this;
		s.ship = ship;
		s.port = port;
		s.transform.position = new Vector3(0, 0, 0);
		s.transform.parent = transform;
		state = s.gameObject;
	}
	
	public void Sail()
	{
		GC.Collect();
		Destroy(state);
		ControllerSail s = (ControllerSail)Instantiate(sourceSail);
		s.controller = this;
		s.transform.position = new Vector3(0, 0, 0);
		s.ship = ship;
		state = s.gameObject;
	}
	
	public void Map()
	{
		Destroy(state);
		ControllerMap s = (ControllerMap)Instantiate(sourceMap);
		s.controller = this;
		s.transform.position = new Vector3(0, 0, 0);
		s.ship = ship;
		state = s.gameObject;
	}
	
	/// <summary>
	/// The new ship takes the old ship's pose, cargo and scores, and the old money minus its own
	/// price: 1000 money and a 400 price leave 600.
	/// </summary>
	public void NewShip(Ship source)
	{
		Ship ship = (Ship)Instantiate(source);
		ship.transform.position = this.ship.transform.position;
		ship.transform.rotation = this.ship.transform.rotation;
		
		ship.money = this.ship.money - ship.price;
		ship.cargo = this.ship.cargo;
		ship.scores = this.ship.scores;
		
		Destroy(this.ship.gameObject);
		SetShip(ship);
	}
	
	void OnDisable()
	{
		Destroy(state);
		Destroy(mission);
		SetShip(null);
	}
	
	/// <summary>
	/// Reacts only while the sailing screen is active; clearing the mission runs its exit before
	/// the port screen opens and saves.
	/// </summary>
	public void ShipPortEnter(Port port)
	{
		if (state.GetComponent<ControllerSail>())
		{
			SetMission(null);
			Port(port);
		}
	}

	/// <summary>
	/// With a mission present, losing the ship is left to the mission; otherwise everything is torn
	/// down and scene index 1 is loaded.
	/// </summary>
	public void TargetCrushed(Target target)
	{
		if (mission)
		{
			mission.ShipCrushed();
		}
		else
		{
			SetShip(null);	
			Destroy(mission);
			Destroy(state);
			Application.LoadLevel(1);
		}
	}
	
	public void TargetDisposing(Target target)
	{
		SetShip(null);
		Destroy(state);
		Destroy(mission);
	}
	
	/// <summary>
	/// DontRequireReceiver lets screens without a ShipHited handler ignore the message.
	/// </summary>
	public void ShipHited()
	{
		state.SendMessage("ShipHited", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ShipFired(Vector3 pos)
	{
		state.SendMessage("ShipFired", pos, SendMessageOptions.DontRequireReceiver);
	}

}
