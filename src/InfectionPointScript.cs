/*
 * Tracks one cell's infection. A dashing player touching the cell starts it, infectionSize then
 * grows over time within 0 to 10, and each enemy that touches the cell removes 1 point and is
 * destroyed. While infected, Update sends InfectionBar a small, medium or large increment by
 * stage, and InfectionBar also reads infectionSize each frame. The ring scale and both sprite
 * colours follow the state every frame, and the colours ease toward CellOutInfected or
 * CellOutClean.
 */
using UnityEngine;

public class InfectionPointScript : MonoBehaviour {
	public Color CellOutClean, CellOutInfected;
	public SpriteRenderer CellIn,CellOut;
	InfectionBar BarScript;
	PlayerController playerScript;
	public float infectionSize;
	Color CellInColour, CellOutColour;
	public bool isInfected;
	public Transform InfectionRing;
	// Use this for initialization
	void Start () {
		BarScript = GameObject.Find ("InfectionBar").GetComponent<InfectionBar>();
		playerScript = GameObject.Find ("Player").GetComponent<PlayerController>();
		CellOutColour = CellOut.color;
		CellInColour = CellIn.color;
		isInfected = false;
		infectionSize = 0;
	}
	/// <summary>
	/// An enemy costs 1 point even on a clean cell: 0 becomes -1, and the clamp in Update returns
	/// it to 0. Reaching 0 or below ends infection, so growth stops until the player dashes in
	/// again.
	/// </summary>
	void OnCollisionEnter2D (Collision2D other){
		if (other.gameObject.CompareTag ("Enemy")) {
			BarScript.Ouch ();
			infectionSize--;
			if (infectionSize <= 0) {
				isInfected = false;
			}
			Destroy (other.gameObject);
		}

		// Only a contact while isDashing is true infects, and a plain touch does nothing.
		if (other.gameObject.CompareTag ("Player")) {
			if (playerScript.isDashing == true) {
				isInfected = true;
			}
		}
	}
	// Update is called once per frame
	void Update () {
		// The ring scale runs from 1 at size 0 to 2 at size 10, using the value clamped on the
		// previous frame.
		InfectionRing.localScale = new Vector2 ((1 + infectionSize * 0.1f), (1 + infectionSize * 0.1f));
		if (isInfected == true) {
			// Grows 1 point per 9 seconds of game time, so 0 to 10 takes 90 seconds. The stages
			// are up to 3 small, up to 6 medium, below 10 large, and no increment at 10.
			infectionSize += Time.deltaTime / 9;
			print (infectionSize);
			if (infectionSize <= 3) {
				BarScript.SmallInfect ();
			}
			else if (infectionSize <= 6) {
				BarScript.MediumInfect ();
			}
			else if (infectionSize < 10) {
				BarScript.BigInfect ();
			}
		}
		// The clamp runs after growth, so a frame can push size just past 10 before it is cut
		// back.
		if (infectionSize > 10) {
			infectionSize = 10;
		}
		if (infectionSize < 0) {
			infectionSize = 0;
		}
		if (isInfected == true) {
			// Each channel moves 0.01 per frame toward the target, so red going from 0.2 to 0.8
			// takes 60 frames. A three-value Color has alpha 1.
			if (CellOutColour.r < CellOutInfected.r) {
				CellOutColour = new Color (CellOutColour.r+0.01f, CellOutColour.g, CellOutColour.b);
			}
			if (CellOutColour.r > CellOutInfected.r) {
				CellOutColour = new Color (CellOutColour.r-0.01f, CellOutColour.g, CellOutColour.b);
			}
			if (CellOutColour.g < CellOutInfected.g) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g+0.01f, CellOutColour.b);
			}
			if (CellOutColour.g > CellOutInfected.g) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g-0.01f, CellOutColour.b);
			}
			if (CellOutColour.b < CellOutInfected.b) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g, CellOutColour.b+0.01f);
			}
			if (CellOutColour.b > CellOutInfected.b) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g, CellOutColour.b-0.01f);
			}
			CellOut.color = new Color (CellOutColour.r, CellOutColour.g, CellOutColour.b);
			// The inner sprite eases toward the same CellOutInfected colour as the outer one, so
			// both layers end up matching.
			if (CellInColour.r < CellOutInfected.r) {
				CellInColour = new Color (CellInColour.r+0.01f, CellInColour.g, CellInColour.b);
			}
			if (CellInColour.r > CellOutInfected.r) {
				CellInColour = new Color (CellInColour.r-0.01f, CellInColour.g, CellInColour.b);
			}
			if (CellInColour.g < CellOutInfected.g) {
				CellInColour = new Color (CellInColour.r, CellInColour.g+0.01f, CellInColour.b);
			}
			if (CellInColour.g > CellOutInfected.g) {
				CellInColour = new Color (CellInColour.r, CellInColour.g-0.01f, CellInColour.b);
			}
			if (CellInColour.b < CellOutInfected.b) {
				CellInColour = new Color (CellInColour.r, CellInColour.g, CellInColour.b+0.01f);
			}
			if (CellInColour.b > CellOutInfected.b) {
				CellInColour = new Color (CellInColour.r, CellInColour.g, CellInColour.b-0.01f);
			}
			CellIn.color = new Color (CellInColour.r, CellInColour.g, CellInColour.b);
		}
		// The same stepping toward CellOutClean fades a cleared cell back at 0.01 per frame.
		if (isInfected == false) {
			if (CellOutColour.r < CellOutClean.r) {
				CellOutColour = new Color (CellOutColour.r+0.01f, CellOutColour.g, CellOutColour.b);
			}
			if (CellOutColour.r > CellOutClean.r) {
				CellOutColour = new Color (CellOutColour.r-0.01f, CellOutColour.g, CellOutColour.b);
			}
			if (CellOutColour.g < CellOutClean.g) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g+0.01f, CellOutColour.b);
			}
			if (CellOutColour.g > CellOutClean.g) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g-0.01f, CellOutColour.b);
			}
			if (CellOutColour.b < CellOutClean.b) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g, CellOutColour.b+0.01f);
			}
			if (CellOutColour.b > CellOutClean.b) {
				CellOutColour = new Color (CellOutColour.r, CellOutColour.g, CellOutColour.b-0.01f);
			}
			CellOut.color = new Color(CellOutColour.r, CellOutColour.g, CellOutColour.b);
			if (CellInColour.r < CellOutClean.r) {
				CellInColour = new Color (CellInColour.r+0.01f, CellInColour.g, CellInColour.b);
			}
			if (CellInColour.r > CellOutClean.r) {
				CellInColour = new Color (CellInColour.r-0.01f, CellInColour.g, CellInColour.b);
			}
			if (CellInColour.g < CellOutClean.g) {
				CellInColour = new Color (CellInColour.r, CellInColour.g+0.01f, CellInColour.b);
			}
			if (CellInColour.g > CellOutClean.g) {
				CellInColour = new Color (CellInColour.r, CellInColour.g-0.01f, CellInColour.b);
			}
			if (CellInColour.b < CellOutClean.b) {
				CellInColour = new Color (CellInColour.r, CellInColour.g, CellInColour.b+0.01f);
			}
			if (CellInColour.b > CellOutClean.b) {
				CellInColour = new Color (CellInColour.r, CellInColour.g, CellInColour.b-0.01f);
			}
			CellIn.color = new Color (CellInColour.r, CellInColour.g, CellInColour.b);
		}
	}
}
