/*
 * Shipyard screen for browsing and buying the ships a port offers. Each entry of port.ships is a
 * display ship that the camera moves to, while its shipSource supplies the stats, the price and
 * the prefab passed to Controller.NewShip. OnGUI switches between browsing, a buy confirmation, a
 * full-version offer, and a connecting overlay shown while a StoreKit purchase is pending.
 * StoreKitManager events clear that overlay, and leaving or buying returns to the shipyard screen.
 */
using System;
using UnityEngine;

/// <summary>
/// Вид покупки корабля на верфи. 
/// </summary>
public class ControllerBuy : MonoBehaviour {
	
	/// <summary>
	/// Скин
	/// </summary>
	public GUISkin skin;
	
	/// <summary>
	/// Корабль игрока
	/// </summary>
	public Ship ship;
	
	/// <summary>
	/// Порт
	/// </summary>
	public Port port;
	
	/// <summary>
	/// Основной контроллер игры
	/// </summary>
	public Controller controller;
	
	/// <summary>
	/// Текстуры
	/// </summary>
	public Texture wallpaper;
	public Texture textureExit;
	public Texture textureBuy;
	public Texture textureNext;
	public Texture texturePrev;
	
	public Texture textureQuest;
	public Texture textureYes;
	public Texture textureNo;
	
	/// <summary>
	/// Звуковые эффекты
	/// </summary>
	public AudioClip audioTap;
	
	CameraOperator oper;
	
	/// <summary>
	/// Index into ships; OnGUI draws the browser only while it lies within the array.
	/// </summary>
	int currentShip;
	ShipFake[] ships;
	
	/// <summary>
	/// Non-null while a confirmation question is shown; the buy button sets it and No clears it.
	/// </summary>
	Ship selectedShip;
	
	/// <summary>
	/// True from the full-version request until a StoreKitManager event arrives; while it is set,
	/// only the connecting overlay is drawn.
	/// </summary>
	bool connecting;

	// Use this for initialization
	void Start () {
		
        print("Start buy");
		oper = Camera.mainCamera.GetComponent<CameraOperator>();
		// port.ships must hold at least one entry, since setCurrentShip(0) reads index 0 at once.
		ships = port.ships;
		setCurrentShip(0);
		
        // Static events keep these handlers alive, so OnDisable removes the same three to stop
        // calls into a destroyed screen.
        StoreKitManager.purchaseCancelled += HandleStoreKitManagerError;
        StoreKitManager.purchaseFailed += HandleStoreKitManagerCanceled;
        StoreKitManager.purchaseSuccessful += HandleStoreKitManagerpurchaseSuccessful;
	}
	
	void OnDisable()
	{
        StoreKitManager.purchaseCancelled -= HandleStoreKitManagerError;
        StoreKitManager.purchaseFailed -= HandleStoreKitManagerCanceled;
        StoreKitManager.purchaseSuccessful -= HandleStoreKitManagerpurchaseSuccessful;
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		GUI.matrix = Controller.GuiMatrix();
		Rect bounds = Controller.bounds;
		
		if (connecting)
		{
			GUI.DrawTexture(bounds, textureQuest);
			GUI.Label(GUIHelper.Inset(bounds, 100, 100, 100, 250), "Connecting...", "LabelTitle");
		}
		else if (currentShip >= 0 && currentShip < ships.Length)
		{
			Ship ship = ships[currentShip].shipSource;
			Vector2 view = Controller.GuiFromViewport(1, 1);
			
			if (selectedShip == null)
			{
				GUI.DrawTexture(new Rect(view.x - 401, 0, 401, 482), wallpaper);
				
				GUI.Label(new Rect(view.x - 360, 0, 360, 100), ship.title, "labelTitle");
				Rect r = new Rect(view.x - 320, 100, 320, 300);
				// Speed is shown as speed times 4 in knots; for example, a speed of 3 reads 12
				// Knots.
				GUI.Label(r, String.Format(
					"Armor:\t {0:#,##0}\n" +
					"Speed:\t {1:#,##0} Knots\n" +
					"Capacity:\t {2:#,##0}\n" +
					"Cannons:\t {3:#,##0}\n" +
					"Damage:\t {4:#,##0}\n" +
					"Price:\t {5:#,##0}$"
					, 
					ship.life, 
					ship.speed*4,
					ship.cargoCapacity,
					ship.cannonCount,
					ship.cannonDamage,
					ship.price
				));
			
				float r1 = 200;
				if (currentShip > 0)
				{
					if (GUI.Button(new Rect(0, view.y - r1, r1, r1), texturePrev))
					{
						setCurrentShip(currentShip - 1);
						Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					}
				}
				
				if (currentShip < ships.Length - 1)
				{
					if (GUI.Button(new Rect(300, view.y - r1, r1, r1), textureNext))
					{
						setCurrentShip(currentShip + 1);
						Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					}
				}
				if (GUI.Button(new Rect(view.x - r1, view.y - r1, r1, r1), textureExit))
				{
					Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					exit();
				}
				
				// The buy button appears only when the player's money covers the price, which
				// keeps NewShip's subtraction from going negative on this path.
				if (this.ship.money >= ship.price)
				{
					if (GUI.Button (new Rect(view.x - r1 * 2,view.y - r1, r1, r1), textureBuy))
					{
						selectedShip = ship;
						Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					}
				}
			}
			else 
			{
				// Ships with availableInFullGame set ask for the full version unless it is already
				// owned; all others go straight to the price question.
				if (!selectedShip.availableInFullGame || Game.IsFullVersion())
				{
				    GUI.DrawTexture(new Rect(0,0,view.x, view.y), textureQuest);
				
					string q = String.Format("A you sure want to buy {0} for {1}$?", 
					                         selectedShip.title, 
					                         selectedShip.price);
					
				    GUI.Label(new Rect(100,100,view.x - 200, view.y - 350), q, "LabelTitle");
				
				    float r1 = 200;		

				    if (GUI.Button(new Rect(200,view.y - r1, r1, r1), textureYes))
				    {
					    Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					    buyShip(selectedShip);
				    }
				
				    if (GUI.Button(new Rect(view.x - 200 - r1, view.y - r1, r1, r1), textureNo))
				    {
					    Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					    selectedShip = null;
				    }
				}
				else
				{
					GUI.DrawTexture(new Rect(0,0,view.x, view.y), textureQuest);
				
				    string q = String.Format("{0} is only available in the full game. Do you want to purchase the full version?", 
					                         selectedShip.title);
					
				    GUI.Label(new Rect(100,100,view.x - 200, view.y - 350), q, "LabelTitle");
				
				    float r1 = 200;		

				    if (GUI.Button(new Rect(200,view.y - r1, r1, r1), textureYes))
				    {
					    Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					    // The overlay is raised right after the request, and the StoreKit handlers
					    // clear it on success, failure or cancel.
					    buyFullVersion();
						selectedShip = null;
						connecting = true;
				    }
				
				    if (GUI.Button(new Rect(view.x - 200 - r1, view.y - r1, r1, r1), textureNo))
				    {
					    Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
					    selectedShip = null;
				    }
				}
			}
		}
	}
	
	void setCurrentShip(int value)
	{
		currentShip = value;
		
		ShipFake ship = ships[currentShip];
		 
		Transform trans = ship.transform;
		
		// Places the camera 5 units ahead of the display ship, 3 to its left and 2 up, aimed at a
		// point 2 to its left and 1 up.
		oper.point = trans.position + trans.forward * 5 - trans.right * 3 + new Vector3(0, 2, 0);
		oper.look = trans.position - trans.right * 2 + Vector3.up;
	}

  private void HandleStoreKitManagerpurchaseSuccessful(string productIdentifier, string receipt, int quantity)
    {
        Game.Instance.PlayApplause();
		connecting = false;
    }

    void HandleStoreKitManagerCanceled(string error)
    {
		connecting = false;
	}
	
    void HandleStoreKitManagerError(string error)
    {
		connecting = false;
	}
	
	void exit()
	{
		controller.Shipyard(port);
	}
	
	/// <summary>
	/// NewShip replaces the player's ship before exit opens the shipyard, so that screen receives
	/// the new ship.
	/// </summary>
	void buyShip(Ship source)
	{
		controller.NewShip(source);
		exit();
	}
	
	void buyFullVersion()
	{
		Game.Instance.BuyFullVersion();
	}
	
	void Update()
	{
		Controller.ChangeOrientation();
	}
}
