/*
 * Eases the main camera toward point while turning it toward a smoothed look position, adds a
 * decaying bounce offset, and keeps ten marker objects for off-screen targets. updateMarkers runs
 * every 0.3 s after a 1 s delay and writes each marker's goal into markersPositions in
 * camera-local space. LateUpdate then eases each active marker toward that goal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraOperator : MonoBehaviour {
	public Vector3 look;
	public Vector3 point;
	public Vector3 bounce;

	private Transform trans;

	private Vector3 lookCurrent = Vector3.forward;

	private Vector3 lookVelocity;
	private Vector3 velocity;
	private Vector3 bounceVelocity;
	private const float SMOOTH_TIME = 1f;
	private const float MAX_MAGNITUDE = 10000;
	public Transform compas;
	public Transform sourceMarker;
	public IList<Target> targets;
	private Transform[] markers = new Transform[10];
	private Vector3[] markersPositions = new Vector3[10];
	void Start () {
		useGUILayout = false;
		trans = Camera.mainCamera.transform;
		InvokeRepeating("updateMarkers", 1f, 0.3f);
	}
	
	void LateUpdate () {
		// Beyond 100 units (squared 10000) the camera jumps to point instead of drifting there.
		if ((trans.position - point).sqrMagnitude > MAX_MAGNITUDE) {
			trans.position = point;
		}
		trans.position = Vector3.Lerp(trans.position, trans.position + bounce, 3*Time.deltaTime);
		lookCurrent = Vector3.SmoothDamp(lookCurrent, look, ref lookVelocity, SMOOTH_TIME);
		trans.position = Vector3.SmoothDamp(trans.position, point, ref velocity, SMOOTH_TIME);
		trans.rotation = Quaternion.LookRotation(lookCurrent - trans.position);

		// bounce fades to zero with a fifth of the smoothing time, so a kick added to it dies out
		// quickly.
		bounce = Vector3.SmoothDamp(bounce, Vector3.zero, ref bounceVelocity, SMOOTH_TIME*0.2f);

		if (compas) {
			compas.rotation = Quaternion.identity;
		}
		for (int i = 0; i < markers.Length; i++)
			if (markers[i] != null && markers[i].gameObject.active) {
				markers[i].localPosition = Vector3.Lerp(markers[i].localPosition, markersPositions[i], Time.deltaTime*5);
			}
	}

	public void SetCompasVisible(bool value) {
		compas.gameObject.SetActiveRecursively(value);
	}

	void updateMarkers() {
		Camera cam = Camera.mainCamera;
		Vector3 pos = cam.transform.position;
		// Viewport centre, 5 units in front of the camera; off-screen markers are placed on this
		// plane.
		Vector3 corner = new Vector3(0.5f, 0.5f, 5);
		Vector3 cornerWorldPoint = cam.ViewportToWorldPoint(corner);
		for (int i = 0; i < markers.Length; i++) {
			if (markers[i] == null) {
				markers[i] = (Transform)Instantiate(sourceMarker);
				markers[i].parent = trans;
			}
			if (targets != null && i < targets.Count && targets[i]) {
				Target t = targets[i];

				Vector3 vpP =  cam.WorldToViewportPoint(t.position);
				// Only targets outside the viewport get a marker; their offset from the centre
				// goes through GUIHelper.Truncate with 0.5 limits before being turned back into a
				// world point.
				if (vpP.x < 0 || vpP.x > 1 || vpP.y < 0 || vpP.y > 1) {
					vpP.z = corner.z;
					Vector2 alpha = vpP - corner;
					Vector3 vpPt = (Vector3)GUIHelper.Truncate(alpha, 0.5f, 0.5f) + corner;
					vpPt.z = corner.z;
					Vector3 wP = cam.ViewportToWorldPoint(vpPt);
					Vector3 wP2 = pos - wP;
					markersPositions[i] = trans.InverseTransformPoint(wP);
					
					markers[i].rotation = Quaternion.LookRotation(cornerWorldPoint - wP, wP2);
					// A marker that was hidden starts at its goal instead of sliding in from an
					// old position.
					if (!markers[i].gameObject.active) {
						markers[i].localPosition = markersPositions[i];
						markers[i].gameObject.SetActiveRecursively(true);
					}
					continue;
				}
			}
			// Null, missing or on-screen targets hide this slot's marker.
			markers[i].gameObject.SetActiveRecursively(false);
		}
	}
}
