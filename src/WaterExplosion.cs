/*
 * Splash effect that starts at a tenth of its size, calls World's Splash and plays a sound at its
 * position, then grows its x and y scale by one unit per second until its 4 s life runs out.
 */
using UnityEngine;

public class WaterExplosion : MonoBehaviour {
	public AudioClip audioSplash;

	private Transform trans;
	private Material circleMaterial;

	public float life = 4f;
	// Use this for initialization
	void Start () {
		trans = transform;
		trans.localScale = new Vector3(0.1f, 0.1f, 1f);

		World.Instance.Splash(trans.position);

		Game.PlayClipAtPoint(audioSplash, trans.position);
	}

	// Update is called once per frame
	void Update () {
		trans.localScale += new Vector3(1,1,0)*Time.deltaTime;
		life -= Time.deltaTime;
		if (life <= 0) {
			Destroy(gameObject);
		}
	}
}
