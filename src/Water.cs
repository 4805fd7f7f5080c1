/*
 * Makes a water plane's texture look fixed in world space while the plane moves. Start measures
 * how many world units one texture repeat covers. Each UpdateTexture, called from
 * World.LateUpdate, sets the offset from the plane's position plus a drift value. Hit spawns the
 * explosion prefab where a ball lands.
 */
using UnityEngine;


public class Water : MonoBehaviour
{
	public GameObject explosionSource;

	Material faceWaterMaterial;
	
	Transform myTransform;
	
	float textureScale;
	
	public void Start()
	{
		useGUILayout = false;
		
		MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		Bounds bounds = meshFilter.mesh.bounds;
		Vector3 scaledSize = Vector3.Scale(bounds.size, transform.lossyScale);
		
		myTransform = transform;
		
		faceWaterMaterial = renderer.material;
		
		// World units per texture repeat; for example, a 1000-unit-wide mesh with texture scale 10
		// gives 100. The x value is used for both axes.
		textureScale = scaledSize.x / faceWaterMaterial.mainTextureScale.x;
	}//Start
	
	public void UpdateTexture(float textureOffset)
	{
		Vector3 pos = myTransform.position;
		// Moving the texture opposite to the plane cancels its motion; the drift scrolls only
		// along x.
		Vector2 texturePos = new Vector2(-pos.x + textureOffset, -pos.z);
		faceWaterMaterial.mainTextureOffset = texturePos / textureScale;
	}
	
	public void Hit(Component ball)
	{
		// Without an explosion prefab a hit does nothing.
		if(explosionSource != null)
		{
			GameObject explosion = (GameObject)Instantiate(explosionSource);
			explosion.transform.position = ball.transform.position;
		}
	}//Hit
}//class
