/*
 * Attaches a child trigger sphere to a given object, and destroys that object when a collider
 * leaves the trigger or Deactivate is called. MakeDeactivated builds the child at the object's
 * origin and stores the object; Start adds the sphere on REFERENCE_LAYER.
 */
using UnityEngine;


public class Deactivation : MonoBehaviour 
{
    private GameObject deactivatingObject;
   

	public static void MakeDeactivated(GameObject obj) 
	{
		GameObject deb = new GameObject();
        deb.name = "Deactivator";
        Transform transf = deb.transform;
        transf.parent = obj.transform;
        transf.localPosition = Vector3.zero;
        transf.localRotation = Quaternion.identity;
        Deactivation instance = deb.AddComponent<Deactivation>();
        // The watched object is the parent, not this helper's own GameObject.
        instance.deactivatingObject = obj;
	}
	
	// Use this for initialization
	void Start() 
	{
		useGUILayout = false;
        
        SphereCollider colb = gameObject.AddComponent<SphereCollider>();
        colb.isTrigger = true;
        
        gameObject.layer = World.REFERENCE_LAYER;
	}

    public void Deactivate()
    {
        print("Deactivate" + deactivatingObject.name);
        // Destroying the parent also destroys this child, because it sits under the parent's
        // transform.
        Destroy(deactivatingObject);
    }//Deactivate
    
    public void OnTriggerExit(Collider activator)
    {
        // Which colliders reach this trigger depends on the layer setup, not on any check here.
        Deactivate();
    }//OnTriggerExit
}//class
