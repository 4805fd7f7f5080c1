/*
 * Runs the port market. Buy and sell orders are staged for each good in Res records and are
 * written to the ship's money and cargo only when the trade button is pressed. Start points the
 * camera at the port and takes a snapshot of prices and cargo through initGoods. Each OnGUI pass
 * recomputes total cargo and remaining money from the staged deltas and passes them to drawGood,
 * which decides whether the buy and sell buttons are shown. The cancel button leaves without
 * applying anything.
 */
using UnityEngine;

public class ControllerMarket : MonoBehaviour {

	public GUISkin skin;
	public Ship ship;
	public Port port;
	public Controller controller;
	public AudioClip audioTap;
	public AudioClip audioTrade;
	public Texture wallpaper;
	public Texture[] textureGoods;
	public Texture textureYes;
	public Texture textureNo;
	public Texture textureUp;
	public Texture textureDown;
	
	CameraOperator oper;
	
	
	/// <summary>
	/// Holds one good's price and its cargo count when the screen opened (count), plus the pending
	/// change in units (delta), which moves in steps of 10.
	/// </summary>
	class Res {
		public Good good;
		public string name;
		public int price;
		public int count;
		public int delta;
		
		public void Sell() {
			// A sale is refused if it would take the total below zero. With count 5 and delta 0,
			// newDelta is -10 and 5 - 10 < 0, so delta stays at 0.
			int newDelta = delta - 10;
			if(count + newDelta >= 0) {
				delta = newDelta;
			}		
		}
		
		public void Buy() {
			delta += 10;
		}
	};
	
	/// <summary>
	/// Indexed by Good value, so Good.Last acts as the number of goods; textureGoods and ship.cargo
	/// are indexed the same way.
	/// </summary>
	Res[] goods = new Res[(int)Good.Last];

	public static string GetGoodName(Good good) {
		return System.Enum.GetName(typeof(Good), good);
	}
	
	public int GetGoodPrice(Good good, Vector3 pos) {
		float time = Time.timeSinceLevelLoad;
		
		int index = (int)good;
		
		// The base price rises by 30 for each good index and swings by 40% along a sine of place
		// and time. For example, index 2 gives a base of 90 and a swing of 36; with r = 0.5 the
		// price is 108, rounded up to 110.
		float price0 = index*30 + 30;
		float delta = price0 * 0.4f;
		
		float placePhase = (pos.x + pos.z)/800;
		float r = Mathf.Sin(placePhase + time/300 + index);
		
		float price = price0 + delta * r;
		return Mathf.CeilToInt(price/10)*10;
	}
	
	void Start () {

		oper = Camera.mainCamera.GetComponent<CameraOperator>();
		
		// to port
		Vector3 pos = ship.position - port.transform.position;
		Vector3 point = pos.normalized + Vector3.up;
		
		oper.look = port.transform.position;
		oper.point = oper.look + point*20;
		
		
		initGoods();
		
	}
	
	void drawGood(Good good, Rect rect, int count, int moneys) {
		
		int index = (int)good;
		Res res = goods[index];
		
		float side = rect.height; 
		float icon = rect.height*0.7f;
		
		float up = (side - icon) / 2;
		
		Texture texture = textureGoods[index];
		
		Rect iconRect = new Rect(rect.x + icon, rect.y, side, side);
		GUI.DrawTexture(iconRect, texture, ScaleMode.ScaleToFit);
		
		Rect countRect = new Rect(rect.x, rect.y, rect.width - 80, rect.height * 0.6f);
		GUI.Label(countRect, string.Format("{0}", res.count + res.delta),  "LabelRight");
		
		Rect priceRect = new Rect(rect.x + icon + rect.height, rect.y, rect.width - rect.height, rect.height);
		GUI.Label(priceRect, string.Format("${0}", res.price));

		// Buying needs the combined total to be below cargoCapacity and enough money for a 10-unit
		// lot at this price.
		if (count < ship.cargoCapacity && moneys >= 10 * res.price && GUI.Button(new Rect(rect.x, rect.y + up,  icon, icon), textureUp)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			res.Buy();
		}
		
		if (res.count + res.delta > 0 && GUI.Button(new Rect(rect.xMax - icon,  rect.y + up,  icon, icon), textureDown)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			res.Sell();
		}

	}
	
	void OnGUI() {
		
		GUI.skin = skin;
		GUI.matrix = Controller.GuiMatrix();
		
		Vector2 xy = Controller.GuiFromViewport(1, 1);
		
		int goodsCount = this.goodsCount();
		// The money shown and checked is what would remain after the staged trades, because
		// moneysDelta is positive for net buying.
		int moneys = ship.money - moneysDelta();
		
		GUI.DrawTexture(new Rect(0, 0, xy.x, xy.y), wallpaper);
		GUI.Label(new Rect(0, 0, 300, 100), string.Format("{0}/{1}", goodsCount, ship.cargoCapacity),  "LabelRight");
		GUI.Label(new Rect(xy.x - 400, 0, 360, 100), string.Format("{0}$", moneys), "LabelRight");
		
		drawGood(Good.Fish, new Rect(30, 90, 390, 120), goodsCount, moneys);
		drawGood(Good.Textil, new Rect(30, 234, 390, 120), goodsCount, moneys);
		drawGood(Good.Timber, new Rect(30, 378, 390, 120), goodsCount, moneys);
		
		drawGood(Good.Sugar, new Rect(xy.x / 2 + 30, 90, 390, 120), goodsCount, moneys);
		drawGood(Good.Rum, new Rect(xy.x / 2 + 30, 234, 390, 120), goodsCount, moneys);
		drawGood(Good.Coffee, new Rect(xy.x / 2 + 30, 378, 390, 120), goodsCount, moneys);
		
		
		float bx, by;
		
		float bb = 140;
		
		bx = 200;
		by = xy.y - bb;
		
		if (GUI.Button(new Rect(bx, by, bb, bb), textureYes)) {
			Game.PlayClipAtPoint(audioTrade, Camera.mainCamera.transform.position);
			trade();
		}
		
		bx = xy.x - 200 - bb;
		by = xy.y - bb;
		
		if (GUI.Button(new Rect(bx, by, bb, bb), textureNo)) {	
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			exit();
		}
		
	}
	
	void exit() {
		controller.Port(port);
	}
	
	void initGoods() {
		
		Vector3 pos = ship.transform.position;
		
		for (int i = 0; i < goods.Length; i++) {
			Res res = new Res();
			Good good = (Good)i;
			res.good = good;
			// Prices are sampled once here, so they stay fixed while the screen is open even
			// though GetGoodPrice depends on time.
			res.price = GetGoodPrice(good, pos);
			res.name = GetGoodName(good);
			res.count = ship.cargo[i];
			goods[i] = res;
		}

	}
	
	int goodsCount() {
		int count = 0;
		foreach(Res res in goods) {
			count+=(res.count + res.delta);
		}
		return count;
	}
	
	int moneysDelta() {
		int delta = 0;
		foreach(Res res in goods) {
			// A positive delta (buying) adds cost and a negative delta (selling) takes it away, so
			// the sum is the net amount the ship pays.
			delta += res.delta * res.price;
		}
		return delta;
	}
	
	void trade() {
		
		ship.money -= moneysDelta();
		for (int i = 0; i < goods.Length; i++) {
			ship.cargo[i] = goods[i].count + goods[i].delta;
		}
		exit();
	}
	
	void Update () {
		Controller.ChangeOrientation();
	}
	

}
