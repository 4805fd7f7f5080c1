/*
 * Builds a flat ring mesh of the given radius once at start, then removes this component while the
 * added MeshFilter and MeshRenderer stay. Each angle step adds three vertices across the band: the
 * inner and outer edges are transparent and the centre line is white, so the ring fades toward
 * both edges. Quads join each row of three to the row before.
 */
using UnityEngine;
using System.Collections.Generic;

public class Circle : MonoBehaviour {
	public Material material;
	public float radius = 100f;
	public float width = 3f;

	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;

	private Mesh mesh;

	private void createMeshObject() {
		GameObject go = gameObject;
		meshFilter = go.AddComponent<MeshFilter>();
		mesh = meshFilter.mesh;
		meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = material;

		List<Vector3> vertices = new List<Vector3>(50);
		List<Vector2> uvs = new List<Vector2>(50);
		List<Color> colors = new List<Color>(50);

		float fi = 2*Mathf.PI;
		float u = 0;
		// Steps of π/10 from 2π down to about zero; the -0.01 bound keeps the final near-zero step
		// despite float drift.
		while (fi > -0.01f) {
			float x = Mathf.Sin(fi);
			float z = Mathf.Cos(fi);
			// u follows arc length at 0.2 per unit, so texture repeats scale with the radius.
			u = -0.2f*fi*radius;
			vertices.Add(new Vector3(x, 0, z)*(radius - width/2));
			uvs.Add(new Vector2(u, 0));
			colors.Add(Color.clear);

			vertices.Add(new Vector3(x, 0, z)*radius);
			uvs.Add(new Vector2(u, width*0.25f));
			colors.Add(Color.white);

			vertices.Add(new Vector3(x, 0, z)*(radius + width/2));
			uvs.Add(new Vector2(u, width*0.5f));
			colors.Add(Color.clear);

			fi -= Mathf.PI/10;
		}
		vertices.Add(vertices[0]); vertices.Add(vertices[1]); vertices.Add(vertices[2]);
		uvs.Add(uvs[0]); uvs.Add(uvs[1]); uvs.Add(uvs[2]);
		colors.Add(colors[0]); colors.Add(colors[1]); colors.Add(colors[2]);

		List<int> triangles = new List<int>(100);
		// Each pass emits two quads as four triangles, inner-to-centre and centre-to-outer,
		// between row i/3 and the row before it.
		for (int i = 3; i < vertices.Count - 3; i += 3) {
			triangles.Add(i    );
			triangles.Add(i - 2);
			triangles.Add(i - 3);

			triangles.Add(i    );
			triangles.Add(i + 1);
			triangles.Add(i - 2);

			triangles.Add(i + 1);
			triangles.Add(i - 1);
			triangles.Add(i - 2);

			triangles.Add(i + 1);
			triangles.Add(i + 2);
			triangles.Add(i - 1);
		}
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.colors = colors.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
	}

	// Use this for initialization
	void Start () {
		createMeshObject();
		Destroy(this);
	}


}
