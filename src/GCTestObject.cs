/*
 * Renames its object after its class and displays strings passed to receiveTime.
 */
using UnityEngine;

public class GCTestObject : MonoBehaviour {
	public GUIText statusText;

	// Use this for initialization
	void Awake () {
		gameObject.name = GetType().ToString();
	}
	
	public void receiveTime(string data)
	{
		statusText.text = data;
	}
}
