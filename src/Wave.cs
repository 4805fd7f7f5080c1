/*
 * On its first Update, builds a foam strip around where the object's own mesh dips below local y =
 * 0, then removes this component. getNodes keeps only vertices below zero, merges duplicates by
 * position and links them along triangle sides. getContour starts at the lowest node and follows
 * Node.Next until it comes back to that node or finds no way on. createMeshObject lays a band
 * along that contour on a new child object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Wave : MonoBehaviour {
	//epsilon used for float
	private const float EPSILON = 0.05f;

	private MeshFilter sourceMesh;
	public Material material;

	private Mesh  mesh;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	private float lifeTime;

	void Start () {
	}

	private class Node {
		public Vector3 pos;
		public Vector3 normal;
		int linksCount;
		/// <summary>
		/// Grows by doubling: the fifth link resizes the array from 4 to 8.
		/// </summary>
		Node[] links = new Node[4];

		public void AddLink(Node node) {
			if (linksCount > links.Length - 1) {
				Array.Resize(ref links, links.Length*2);
			}
			links[linksCount++] = node;
		}

		public Node Next() {
			float minY = 100000000f;
			Node next = null;
			for (int i = 0; i < linksCount; i++) {
				Node link = links[i];
				Vector3 v = link.pos - pos;
				Vector3 n = Vector3.Cross(normal, v);
				// Only links on one side of the normal count, so the walk keeps one direction
				// round; among those the lowest is taken.
				if (n.y > 0) {
					Vector3 p = link.pos;
					if (p.y < minY) {
						next = link;
						minY = p.y;
					}
				}
			}
			return next;
		}
	}

	void Update () {
		createMeshObject();
		Destroy(this);
	}

	void links(Node[] nodes, int a, int b) {
		if (nodes[a] != null && nodes[b] != null) {
			nodes[a].AddLink(nodes[b]);
			nodes[b].AddLink(nodes[a]);
		}
	}

	ICollection<Node> getNodes(Mesh mesh) {
		Vector3[] vertices = mesh.vertices;

		// Indexed like the mesh vertices; entries at or above zero stay null, and links skips any
		// pair that touches one.
		Node[] nodes = new Node[vertices.Length];

		int[] triangles = mesh.triangles;
		Dictionary<Vector3, Node> nodesByPosition = new Dictionary<Vector3, Node>();

      	// build nodes for meshs
		for (int i = 0; i < vertices.Length; i++) {
			if (vertices[i].y < 0) {
				Node node = null;
				if (!nodesByPosition.TryGetValue(vertices[i], out node)) {
					node = new Node();
					node.pos    = vertices[i];
					node.normal = mesh.normals[i];
					nodesByPosition[node.pos] = node;
				}
				nodes[i] = node;
			}
		}
		nodesByPosition.Clear();

		//links
		for (int i = 0; i < triangles.Length; i += 3) {
			links(nodes, triangles[i    ], triangles[i + 1]);
			links(nodes, triangles[i + 1], triangles[i + 2]);
			links(nodes, triangles[i    ], triangles[i + 2]);
		}

		return nodes;
	}

	Node lowestNode(ICollection<Node> nodes) {
		float minY = 100000000f;
		Node lowest = null;
		foreach (Node node in nodes) {
			if (node != null && node.pos.y < minY) {
				lowest = node;
				minY = node.pos.y;
			}
		}
		return lowest;
	}

	Node[] getContour(ICollection<Node> nodes) {
		List<Node> contour = new List<Node>(100);

		Node lowest = lowestNode(nodes);
		Node next = lowest;
		do {
			contour.Add(next);
			next = next.Next();
		} while(next != null && next != lowest);
		// Appending the start node again joins the last segment back to it.
		contour.Add(lowest);

		return contour.ToArray();
	}

	void createMeshObject() {
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		if (mf) {
			Mesh originalMesh = mf.mesh;

			GameObject go = new GameObject();
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			meshFilter = go.AddComponent<MeshFilter>();
			mesh = meshFilter.mesh;
			meshRenderer = go.AddComponent<MeshRenderer>();
			meshRenderer.material = material;

			List<Vector3> vertices = new List<Vector3>(100);
			List<Vector2> uvs = new List<Vector2>(100);
			List<Color> colors = new List<Color>(100);

			Node[] contour = getContour(getNodes(originalMesh));
			float u = 0;

			for (int i = 0; i < contour.Length; i++) {
				Node node = contour[i];
				// Points are flattened to y = 0.02, and the horizontal normal sets the band: 1
				// unit inward, 6 outward, white inside fading to clear.
				Vector3 n = node.pos;n.y = 0.02f;
				Vector3 normal = node.normal;normal.y = 0;normal.Normalize();
				if (i > 0) {
					// u falls by 0.2 per unit of distance from the previous contour point.
					u -= (n - contour[i - 1].pos).magnitude*0.2f;
				}
				vertices.Add(n - normal); uvs.Add(new Vector2(u, 0)); colors.Add(Color.white);
				vertices.Add(n + normal*6); uvs.Add(new Vector2(u, 3)); colors.Add(Color.clear);
			}
			// Pair k (vertices 2k and 2k+1) joins pair k-1 with two triangles; for example, i = 2
			// writes indices 6 to 11 as (2,0,1) and (2,1,3).
			int[] triangles = new int[vertices.Count*6];
			for (int i = 2; i < vertices.Count - 1; i += 2) {
				int j = (i - 1)*6;
				triangles[j + 0] = i;
				triangles[j + 1] = i - 2;
				triangles[j + 2] = i - 1;
				triangles[j + 3] = i;
				triangles[j + 4] = i - 1;
				triangles[j + 5] = i + 1;
			}
			mesh.Clear();
			mesh.vertices = vertices.ToArray();
			mesh.colors = colors.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles;
		}
	}
}
