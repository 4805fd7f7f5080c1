/*
 * Forwards visibility messages from a renderer in a component's hierarchy to a target component.
 * That target may have no Renderer of its own.
 */
using UnityEngine;


public class RenderedListener : MonoBehaviour
{
	public Component target;
	
	public static void Add(Component component, Component target)
	{
		Renderer r= component.GetComponentInChildren<Renderer>();
		// With no Renderer found, nothing is added and the target never gets these messages.
		if(r != null)
		{
			RenderedListener rl = r.gameObject.AddComponent<RenderedListener>();
			rl.target = target;
		}
	}
	
	void OnBecameVisible()
	{
		if(target)
			target.SendMessage("OnBecameVisible");
	}
	
	void OnBecameInvisible()
	{
		if(target)
			target.SendMessage("OnBecameInvisible");
	}
}
