/*
 * Turns a Unity mesh into a graph of Vertex objects merged by position. The graph is built on the
 * first GetVertices call and cached after that.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class MeshHelper {
	private readonly Mesh mesh;
	public MeshHelper(Mesh mesh) {
		this.mesh = mesh;
	}

	public class Vertex {
		public Vector3 pos;
		public Vector3 normal;
		public List<Vertex> edges = new List<Vertex>();
	}

	private Vertex[] vertices;
	public Vertex[] GetVertices() {
		if (vertices == null) {
			createVertices();
		}
		return vertices;
	}

	void createVertices() {
		Dictionary<Vector3, Vertex> dict = new Dictionary<Vector3, Vertex>();
		for (int i = 0; i < mesh.vertices.Length; i++) {
			Vertex vertex = new Vertex();
			vertex.pos    = mesh.vertices[i];
			vertex.normal = mesh.normals [i];
			// A later vertex at the same position replaces the earlier entry, so the kept normal
			// is the last one seen.
			dict[vertex.pos] = vertex;
		}
		for (int i = 0; i < mesh.triangles.Length; i += 3) {
			links(dict, mesh.triangles[i    ], mesh.triangles[i + 1]);
			links(dict, mesh.triangles[i + 1], mesh.triangles[i + 2]);
			links(dict, mesh.triangles[i    ], mesh.triangles[i + 2]);
		}
		vertices = new Vertex[dict.Count];
		dict.Values.CopyTo(vertices, 0);
	}

	void links(Dictionary<Vector3, Vertex> dict, int a, int b) {
		Vector3 va = mesh.vertices[a];
		Vector3 vb = mesh.vertices[b];

		Vertex pa = dict[va];
		Vertex pb = dict[vb];

		// Only a→b is recorded, so each triangle side links one way and the same neighbour can be
		// added more than once.
		pa.edges.Add(pb);
	}

}
