/*
 * Shows a ship model that only looks alive, plus a reflection below the water. Start clones the
 * source ship's model under this object, clones it again with Y flipped as a mirror, and hooks up
 * visibility messages. While visible, Update bobs the object, rolls the model and moves the mirror
 * to its reflected pose.
 */
using UnityEngine;


public class ShipFake: MonoBehaviour
{
	public Ship shipSource;
	
	Transform myTransform;
	GameObject model;
	Transform modelTransform;
	Transform mirrorTransform;
	bool isVisible = false;
	
	void Start()
	{
		useGUILayout = false;
		
		myTransform = transform;
		model = (GameObject)Instantiate(shipSource.model);
		modelTransform = model.transform;
		modelTransform.parent = myTransform;
		modelTransform.localPosition = Vector3.zero;
		modelTransform.localRotation = Quaternion.identity;
		
        // create mirror
        GameObject mirror = (GameObject)Instantiate(model);
		mirrorTransform = mirror.transform;
		mirrorTransform.parent = modelTransform.parent;
		mirrorTransform.position = modelTransform.position;
		// The Y scale of -1 turns the copy upside down for the reflection.
		mirrorTransform.localScale = Vector3.Scale(mirrorTransform.localScale, new Vector3(1, -1, 1));
		// Added after the copy, so only the hull reports visibility.
		RenderedListener.Add(modelTransform, this);
		
		gameObject.name = "Ship " + shipSource.title + "(FAKE)";
	}
	
	void Update()
	{
		if(isVisible)
		{
			// Adding the x position puts ships at different x out of phase; halving slows the
			// cycle.
			float time = (Time.timeSinceLevelLoad + myTransform.position.x) * 0.5f;
			// Roll swings between -5 and +5 degrees around the forward axis.
			float angle = 5 * Mathf.Cos(time);
			
			Vector3 mpos = myTransform.position;
			// The object bobs ±0.05 around y = 0.
			mpos.y = Mathf.Sin(time) * 0.05f;
			myTransform.position = mpos;
			
			Quaternion mrot = Quaternion.AngleAxis(angle, Vector3.forward);
			modelTransform.localRotation = mrot;
			
			Vector3 pos = modelTransform.position;
			// The mirror sits at the model's position reflected across the y = 0 plane.
			pos.y = -pos.y;
			
			mirrorTransform.position = pos;
			// For a pure forward-axis rotation, negating z turns the roll by -angle, so the mirror
			// rolls the opposite way.
			mrot.z = -mrot.z;
			mirrorTransform.localRotation = mrot;
		}
	}
	
	void OnBecameVisible()
	{
		// Sent on by the hull's RenderedListener, so animation stops while the hull is off-screen.
		isVisible = true;
	}
	
	void OnBecameInvisible()
	{
		isVisible = false;
	}
}
