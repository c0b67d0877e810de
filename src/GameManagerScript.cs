using UnityEngine;

public class GameManagerScript : MonoBehaviour {
	public GameObject[] InfectionPoints;
	// Use this for initialization
	void Start () {
		// Filled in Start, so EnemyScript reads it correctly only if this Start has run first.
		InfectionPoints = GameObject.FindGameObjectsWithTag ("InfectionPoint");
	}

	// Update is called once per frame
	void Update () {
	
	}
}
