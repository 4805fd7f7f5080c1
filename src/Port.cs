/*
 * Port marker. Start builds a child trigger sphere of radius 60 carrying a RestrictArea, gathers
 * the ShipFake objects under its parent, and spawns a title that is refreshed twice a second.
 * Non-trigger colliders entering send OnPortEnter up their own hierarchy, which Ship handles.
 */
using UnityEngine;

public class Port : MonoBehaviour {
	public ShipFake[] ships;
	public string title;
	public AudioClip music;
	
	private Transform textTransform;
	private TextMesh textMesh;
	
	void Start () {
		useGUILayout = false;
		gameObject.layer = World.PORT_LAYER;
		gameObject.isStatic = true;
		GameObject trigger = new GameObject();
		trigger.transform.parent = transform;
		trigger.transform.localPosition = Vector3.zero;
		trigger.layer = World.PORT_LAYER;
		SphereCollider coll = trigger.AddComponent<SphereCollider>();
		coll.radius = 60;
		coll.isTrigger = true;
		trigger.AddComponent<RestrictArea>();
		ships = transform.parent.gameObject.GetComponentsInChildren<ShipFake>();
		createTitle();
		InvokeRepeating("updateTitle", 0, 0.5f);
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, 60);
	}
	
	void OnTriggerEnter(Collider collider) {
		if (!collider.isTrigger) {
			collider.SendMessageUpwards("OnPortEnter", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void createTitle () {
		textMesh = (TextMesh)Instantiate(World.Instance.portTitle);
		textTransform = textMesh.transform;
		textTransform.parent = transform;
		textTransform.localPosition = new Vector3(0, 30, 0);
		textMesh.text = title;
	}
	
	void updateTitle () {
		Transform cam = Camera.mainCamera.transform;
		var dist = textTransform.position - cam.position;
		// The title shows only when the camera is more than 120 units away, turned so its forward
		// points away from the camera. Closer than that, it is hidden.
		if (dist.sqrMagnitude > 120f * 120f) {
			textTransform.rotation = Quaternion.LookRotation(dist);
			textMesh.gameObject.SetActiveRecursively(true);
		} else {
			textMesh.gameObject.SetActiveRecursively(false);
		}
	}
}
