/*
 * Creates a prefab instance when something enters this object's trigger sphere, and destroys it
 * twenty seconds after an exit. The prefab is the assigned source or, if none is set, is loaded
 * from Resources by name.
 */
using UnityEngine;
using System.Collections;

public class PrefabRef : MonoBehaviour {
	public GameObject source;
	public GameObject instance;
	public string resourceName;
	
	SphereCollider coll;

	// Use this for initialization
	void Start() {
		useGUILayout = false;

		coll = gameObject.AddComponent<SphereCollider>();
		coll.isTrigger = true;
		gameObject.layer = World.REFERENCE_LAYER;

		gameObject.isStatic = true;
	}

	public void OnTriggerEnter(Collider activator) {
		// Cancels any pending destroy, so re-entering within twenty seconds keeps the existing
		// instance.
		StopAllCoroutines();
		if (!instance) {
			if (!source)
				source = (GameObject)Resources.Load(resourceName, typeof(GameObject));

			instance = (GameObject)Instantiate(source);
		}
	}

	public void OnTriggerExit(Collider activator) {
		StopAllCoroutines();
		StartCoroutine(deactivating());
	}

	IEnumerator deactivating() {
		yield return new WaitForSeconds(20f);
		if (instance) Destroy(instance);
	}

	void OnDrawGizmos() {
		Gizmos.DrawSphere(transform.position, 10);
	}
}
