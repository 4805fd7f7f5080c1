/*
 * Searches an object and then each of its ancestors for the first component of type T, and returns
 * null when none has one.
 */
using UnityEngine;


public static class GameObjectUtils
{
	public static T GetParentComponent<T>(this GameObject obj) where T : Component
	{
		for(Transform trans = obj.transform; trans != null; trans = trans.parent)
		{
			T t = (T)trans.GetComponent(typeof(T));
			if(t != null)
				return t;
		}

		return null;
	}//GetParentComponent

	public static T GetParentComponent<T>(this Component comp) where T : Component
	{
		// A null component gives null instead of throwing.
		if(comp != null)
			return comp.gameObject.GetParentComponent<T>();

		return null;
	}//GetParentcomponent
}//GameObjectUtils
