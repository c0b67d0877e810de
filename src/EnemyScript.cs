/*
 * Steers an enemy along a chain of waypoints toward the infection point with the largest
 * infectionSize at Start, and switches to chasing the player once it sees them. Update picks
 * target1 each frame: the current waypoint, the nearest waypoint after losing the player, or the
 * player. FixedUpdate turns and pushes the Rigidbody2D toward that target. middlePos, posCounter
 * and dirGoing define the route: dirGoing 0 walks posCounter down toward index 0 and dirGoing 1
 * walks it up toward index 5.
 */
using UnityEngine;
using System;

public class EnemyScript : MonoBehaviour {
	public LayerMask colMask;
	public GameObject DeathEffect;
	public GameObject DeathBlock;
	public AudioSource DeathNoise;
	public GameManagerScript gmScript;
	public InfectionPointScript CurrObjective;
	public GameObject Player;
	public GameObject Target;
	public Transform target1;
	public bool foundPlayer;
	public bool moveStraight;
	public bool lostPlayer;
	public GameObject pos1;
	public GameObject pos2;
	public GameObject pos3;
	public GameObject pos4;
	public GameObject ip1;
	public GameObject ip2;
	public GameObject[] middlePos;
	public int posCounter;
	Rigidbody2D rb;

	public float rotateSpeed=200f, Speed=1f;
	public int startingpos;
	public int dirGoing;
	void Start(){
		pos1 = GameObject.Find ("Pos1");
		pos2 = GameObject.Find ("Pos2");
		pos3 = GameObject.Find ("Pos3");
		pos4 = GameObject.Find ("Pos4");
		ip1 = GameObject.Find ("InfectionPoint2");
		ip2 = GameObject.Find ("InfectionPoint1");
		foundPlayer = false;
		moveStraight = false;
		lostPlayer = false;
		gmScript = GameObject.Find ("Game Manager").GetComponent<GameManagerScript>();
		Player = GameObject.Find ("Player");
		rb = GetComponent<Rigidbody2D> ();
		// Index order matters: ip1 (InfectionPoint2) is at 0 and ip2 (InfectionPoint1) at 5, so
		// dirGoing 0 ends at InfectionPoint2 and dirGoing 1 at InfectionPoint1, matching the name
		// test below.
		middlePos = new GameObject[] {ip1, pos1, pos2, pos3, pos4, ip2};
		int j = gmScript.InfectionPoints.Length;
		float oi = -1;
		// Keeps the point with the largest infectionSize, and the strict > keeps the first of
		// equal values. Because oi starts at -1, a point of size 0 already wins.
		for (int i = 0; i <= j-1; i++) {
			if (CurrObjective == null) {
				CurrObjective = gmScript.InfectionPoints [i].GetComponent <InfectionPointScript>();
				dirGoing = i;
			}
			if (gmScript.InfectionPoints [i].GetComponent <InfectionPointScript> ().infectionSize > oi) {
				CurrObjective = gmScript.InfectionPoints[i].GetComponent <InfectionPointScript> ();
				oi = gmScript.InfectionPoints [i].GetComponent <InfectionPointScript> ().infectionSize;
				dirGoing = i;
			}
		}
		print (CurrObjective.gameObject.tag);
		// The dirGoing found by the loop is overwritten here, so only the objective's name decides
		// the direction.
		if (CurrObjective.gameObject.name == "InfectionPoint2") {
			dirGoing = 0;
		} else {
			dirGoing = 1;
		}
		FindTarget(startingpos);
	}
	void FixedUpdate(){
		Vector2 direction = (Vector2)target1.position - rb.position;
		direction.Normalize ();
		// The sign of the cross product's z tells which side of the heading the target is on.
		// Example: heading (0,1) with the target straight right gives direction (1,0) and z = 1,
		// so angularVelocity is -200, a clockwise turn toward it. Velocity always follows
		// transform.up, so the enemy moves in arcs.
		float rotateAmount = Vector3.Cross (direction, transform.up).z;
		rb.angularVelocity = -rotateAmount * rotateSpeed;
		rb.velocity = transform.up * Speed;
	}
	void Update () {
		// The hit is only read while the player is within 6 units, and it counts only if the first
		// collider on colMask is tagged Player.
		RaycastHit2D hit = Physics2D.Raycast(transform.position, -transform.position+Player.transform.position, 100, colMask);
		Debug.DrawRay (transform.position, Player.transform.position-transform.position, Color.red, 0.1f);
		if (foundPlayer == false) {
			if (lostPlayer == false) {
				target1 = middlePos [posCounter].transform;
				// Within 1 unit of the waypoint, posCounter steps one index in the route
				// direction, and the next frame aims at the new waypoint.
				if (Vector2.Distance (transform.position, target1.position) < 1) {
					print ("FoundPos");
					if (dirGoing == 0) {
						posCounter--;
					}
					if (dirGoing == 1) {
						posCounter++;
					}
				}
			}
			if (lostPlayer == true) {
				float temp1 = Vector2.Distance (transform.position, pos1.transform.position);
				float temp2 = Vector2.Distance (transform.position, pos2.transform.position);
				float temp3 = Vector2.Distance (transform.position, pos3.transform.position);
				float temp4 = Vector2.Distance (transform.position, pos4.transform.position);
				float[] temps = new float[4];
				temps [0] = temp1;
				temps [1] = temp2;
				temps [2] = temp3;
				temps [3] = temp4;
				float lowestValue = temp1;
				for (var i = 1; i < 4; i++) {
					if (temps [i] < lowestValue) {
						lowestValue = temps[i];
					}
				}
				// On equal distances the later checks win. The values 1 to 4 are pos1 to pos4's
				// indices in middlePos, so route following resumes from there on the next frame.
				if (lowestValue == temp1) {
					target1 = pos1.transform;
					posCounter = 1;
				}
				if (lowestValue == temp2) {
					target1 = pos2.transform;
					posCounter = 2;
				}
				if (lowestValue == temp3) {
					target1 = pos3.transform;
					posCounter = 3;
				}
				if (lowestValue == temp4) {
					target1 = pos4.transform;
					posCounter = 4;
				}
				print ("AAAAAAAAAAH" + lowestValue);
				lostPlayer = false;
			}
		}
		if (foundPlayer == true) {
			target1 = Player.transform;
		}
		if (Vector2.Distance (Player.transform.position, transform.position) < 6) {
			if (hit.collider != null && hit.collider.tag == "Player") {
				foundPlayer = true;
			}
		}
		// Sight is gained within 6 units but lost only beyond 9, so between 6 and 9 a chase
		// continues.
		if (Vector2.Distance (Player.transform.position, transform.position) > 9){
			if (foundPlayer == true) {
				lostPlayer = true;
			}
			foundPlayer = false;
		}
	}
	void FindTarget(int startpos){
		// startpos 0, 1 and 2 map to middlePos 1 to 3. Any other value changes nothing, and Update
		// then aims at middlePos[posCounter] as it stands.
		if (startpos == 0) {
			target1 = middlePos [1].transform;
			posCounter = 1;
		}
		if (startpos == 1) {
			target1 = middlePos [2].transform;
			posCounter = 2;
		}
		if (startpos == 2) {
			target1 = middlePos [3].transform;
			posCounter = 3;
		}
	}
	void OnCollisionEnter2D(Collision2D other) {
		if (other.gameObject == CurrObjective.gameObject) {
		}
	}
	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.tag == "Trail") {
			Destroy (other.gameObject);
			Instantiate (DeathEffect, transform.position, Quaternion.identity);
			Instantiate (DeathBlock, transform.position, Quaternion.identity);
			Destroy (this.gameObject);
		}
	}
}
