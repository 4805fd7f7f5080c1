/*
 * Exploration mission that sets the player sailing on start and reloads level 1 on failure.
 */
using UnityEngine;

public class ExploreMission : Mission {
	protected override void OnMissionStart () {
		base.OnMissionStart();
		controller.Sail();
	}
	
	protected override void OnMissionFailed () {
		base.OnMissionFailed();
		Application.LoadLevel(1);
	}
}
