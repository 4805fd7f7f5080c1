/*
 * Draws a fading ribbon behind the object from a linked list of points whose head, start, is the
 * newest. Each LateUpdate either slides the head to the current position or fixes it and pushes a
 * new head. It then ages every point, cuts the list after expired points and rebuilds a strip with
 * two vertices per point in world space. When emit is off and only the head is left, the trail
 * object and this component are destroyed.
 */
using UnityEngine;

public class Trail : MonoBehaviour {
	private const float maxAngle = 12f;
	private const float minVertexDistance = 0.5f;
	private const float maxVertexDistance = 2f;
	public Material material;
	private float path;
	private Vector3 prevousPosition;

	public bool emit = true;

	private GameObject trailObj;
	private Mesh mesh;
	private Transform myTransform;
	private Transform trailTransform;

	private float minWidth = 0.7f;
	private float maxWidth = 2.5f;

	private Point start;
	void Start () {
		myTransform = transform;
		trailObj = new GameObject("Trail");
		trailTransform = trailObj.transform;
		trailTransform.parent     = myTransform;
		trailTransform.position   = Vector3.zero;
		trailTransform.rotation   = Quaternion.identity;
		trailTransform.localScale = Vector3.one;
		MeshFilter mf = (MeshFilter)trailObj.AddComponent(typeof(MeshFilter));
		mesh = mf.mesh;
		trailObj.AddComponent(typeof(MeshRenderer));
		trailObj.renderer.material = material;
	}

	private class Point {
		public float path;
		public Vector3 position = Vector3.zero;
		/// <summary>
		/// Set only at creation; update moves the point but keeps this, so the angle test compares
		/// against the head's first heading.
		/// </summary>
		public readonly Vector3 right;
		public Point next;
		public float life= 1.0f;
		public Point(Transform trans, float aPath, Point next) {
			this.next = next;
			position = trans.position;position.y += 0.01f;
			right = trans.right;
			life = 1.0f;
			path = aPath;
		}

		public void update(Transform trans, float aPath) {
			position = trans.position;position.y += 0.01f;
			life = 1.0f;
			path = aPath;
		}
	}

	void LateUpdate () {
		path += (myTransform.position - prevousPosition).magnitude;
		// Wrapping keeps path, and so u = path·0.25, from growing without bound.
		if (path > 1000) {
			path -= 1000f;
		}
		prevousPosition = myTransform.position;

		if (emit) {
			// On the first emitting frame two points are created at the same spot, so start.next
			// exists for the distance test below.
			if (start == null) {
				start = new Point(myTransform, path, start);
			}
			if (start.next == null) {
				start = new Point(myTransform, path, start);
			}

			bool layer = false;
			// Measured to the last fixed point, so the head slides along until it is over 0.5 away
			// and turned over 12°, or over 2 away.
			float d = (start.next.position - myTransform.position).sqrMagnitude;
			if (d > minVertexDistance * minVertexDistance) {
				if (d > maxVertexDistance * maxVertexDistance) {
					layer = true;
				} else if (Vector3.Angle(myTransform.right, start.right) > maxAngle) {
					layer = true;
				}
			}

			if (layer) {
				start = new Point(myTransform, path, start);
			} else {
				start.update(myTransform, path);
			}
		}

		int size = 0;
		Point p = start;
		while (p != null) {
			// Life falls 0.5 per second, taking 2.4 s from 1 to the -0.2 cutoff; the first point
			// past it drops every older point but stays in the list itself.
			p.life -= Time.deltaTime * 0.5f;
			if (p.life < -0.2f) {
				p.next = null;
			}
			size++;
			p = p.next;
		}
		if (size < 2) {
			trailObj.renderer.enabled = false;
			// With emission off, a lone head falls through to the cleanup below.
			if (emit || start == null) {
				return;
			}
		} else {
			trailObj.renderer.enabled = true;
		}
		if (!emit && start.next == null) {
			Destroy(trailObj);
			trailObj = null;
			Destroy(this);
			return;
		}

		Vector3[] vertices 	  = new Vector3[size*2];
		Color[] colors 		  = new Color[size*2];
		Vector2[] uvs 		  = new Vector2[size*2];
		// Two triangles per segment: 3 points give 6 vertices and 12 indices.
		int[] triangles 	  = new int[(size - 1)*6];

		p = start;
		int i = 0;
		while (p != null) {
			// As life drops from 1 to 0, points fade from white to clear and widen from 0.7 to
			// 2.5.
			Color color = Color.Lerp(Color.white, Color.clear, 1f - p.life);
			colors[i * 2 + 0] = color;
			colors[i * 2 + 1] = color;
			//算宽度
			float width = Mathf.Lerp(minWidth, maxWidth, 1f - p.life);
			Vector3 right = p.right * 0.5f * width;
			vertices[i * 2 + 0] = p.position - right;
			vertices[i * 2 + 1] = p.position + right;

			float u = p.path*0.25f;
			uvs[i * 2 + 0] = new Vector2(u, 0);
			uvs[i * 2 + 1] = new Vector2(u, 1);
			if (i > 0) {
				int t = (i - 1)*6;
				int j = i*2;
				triangles[t + 0    ] = j - 2;
				triangles[t + 1    ] = j - 1;
				triangles[t + 2    ] = j    ;
				triangles[t + 3    ] = j + 1;
				triangles[t + 4    ] = j    ;
				triangles[t + 5    ] = j - 1;
			}
			p = p.next;
			i++;
		}
		mesh.Clear();
		mesh.vertices 	= vertices;
		mesh.colors 	= colors;
		mesh.uv 		= uvs;
		mesh.triangles	= triangles;

		// Vertices are world positions, so the child is held at the origin with no rotation while
		// its parent moves.
		if (trailTransform) {
			trailTransform.position = Vector3.zero;
			trailTransform.rotation = Quaternion.identity;
		}
	}
}
