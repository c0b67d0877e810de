/*
 * Drives the player from an InControl device each physics step. The right stick, or failing that
 * the left, aims the sprite, the left stick also moves the player, and Action2 fires a timed dash.
 * isDashing marks the half second after a dash. InfectionPointScript reads it, and the collision
 * handler uses it to decide whether the enemy or the player dies. Panel and TheText carry the
 * fades for level start, restart and death.
 */
using UnityEngine;
using System.Collections;
using InControl;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
	public InputDevice inDevice;
	public GameObject DeathBlock;
	public AudioSource DashNoise;
	public AudioSource DeathNoise;
	public GameObject PlayerDeathStuff;
	public GameObject playerDeathExplosion;
	public float moveSpeed, dashPower, dashDistance;
	public ParticleSystem playerTrail;
	public bool isDashing;
	public GameObject PlayerSprite;
	public TrailRenderer TR;
	public CircleCollider2D Col;
	public Image Panel;
	public Text TheText;
	Transform playerTrans, playerSprite, playerTarget, playerBlankEyes, playerPupils, playerEyes;
	Vector2 leftStick, rightStick, initialPos, targetPos;
	float distTravelled, timer;
	Rigidbody2D playerRB;
	SpriteRenderer openMouth;
	Quaternion targetRotation, lastTargetRotation;
	// Use this for initialization
	void Start () {
		inDevice = InputManager.ActiveDevice;
		// Starting above 1 lets the first dash happen at once.
		timer = 2;
		playerTrans = GameObject.Find ("Player").GetComponent<Transform> ();
		playerSprite = GameObject.Find ("PlayerSprite").GetComponent<Transform> ();
		playerTarget = GameObject.Find ("Target").GetComponent<Transform> ();
		playerRB = GameObject.Find ("Player").GetComponent<Rigidbody2D> ();
		playerEyes = GameObject.Find ("Eyes").GetComponent<Transform> ();
		playerBlankEyes = GameObject.Find ("BlankEyes").GetComponent<Transform> ();
		playerPupils = GameObject.Find ("Pupils").GetComponent<Transform> ();
		openMouth = GameObject.Find ("MouthOpen").GetComponent<SpriteRenderer> ();
		isDashing = false;
		distTravelled = 0;
		InvokeRepeating ("BlinkNow", 0, 3);
		StartCoroutine (StartLevel ());
		TheText.color = new Color (TheText.color.r, TheText.color.g, TheText.color.b, 0f);
	}
	
	void FixedUpdate () {
		if (inDevice.Action4) {
			// Checked every physics step, so holding Action4 starts one RestartLevel coroutine per
			// step.
			StartCoroutine (RestartLevel ());
		}
		leftStick = inDevice.LeftStick.Vector; 
		rightStick = inDevice.RightStick.Vector; 
		Vector2 dir = Vector2.zero;
		targetRotation = Quaternion.identity;
		// 0.11 is the dead zone, and the right stick wins when both sticks are pushed. The aim
		// point is 20 units along the stick direction, and LookRotation about Vector3.forward
		// turns the sprite only about Z so its up axis faces that point.
		if (rightStick.magnitude > 0.11f) {
			dir = rightStick.normalized;
			openMouth.enabled = true;
			playerTarget.localPosition = new Vector2 (transform.position.x + dir.x * 20f, transform.position.y + dir.y*20f);
			targetRotation = Quaternion.LookRotation (Vector3.forward, playerTarget.position - transform.position);
		} 
		else if (leftStick.magnitude > 0.11f) {
			dir = leftStick.normalized;
			openMouth.enabled = true;
			playerTarget.localPosition = new Vector2 (transform.position.x + dir.x * 20f, transform.position.y + dir.y*20f);
			targetRotation = Quaternion.LookRotation (Vector3.forward, playerTarget.position - transform.position);
		}else {
			targetRotation = playerSprite.rotation;
		}

		// The sprite turns at most 100 degrees per step. With no stick input the target is the
		// current rotation, so the sprite keeps its facing.
		playerSprite.rotation = Quaternion.RotateTowards (playerSprite.rotation, targetRotation, 100);

		// This runs after the stick branch, so an open mouth shown while aiming is hidden again
		// unless a dash happened within the last second.
		if (timer > 1f) {
			openMouth.enabled = false;
			if (inDevice.Action2) {
				timer = 0f;
				DashNoise.Play ();
				isDashing = true;
				StartCoroutine (Squish ());
				StartCoroutine (GenTrail ());
				Dash ();
			}
		}
		timer += Time.deltaTime;
		// Example: a dash sets timer to 0, isDashing clears once timer passes 0.5, and the next
		// dash is allowed after 1.
		if (isDashing == true) {
			if (timer > 0.5f) {
				isDashing = false;
			}
		}

		playerTrans.Translate (leftStick.x * moveSpeed * Time.deltaTime, leftStick.y * moveSpeed * Time.deltaTime, 0f);
	}
	void BlinkNow(){
		StartCoroutine (Blink ());
	}
	IEnumerator Blink(){
		for (int i = 0; i < 4; i++) {
			playerEyes.transform.localScale = new Vector2 (playerEyes.localScale.x, playerEyes.localScale.y-0.25f);
			yield return new WaitForSecondsRealtime (0.01f);
		}
		for (int i = 0; i < 4; i++) {
			playerEyes.transform.localScale = new Vector2 (playerEyes.localScale.x, playerEyes.localScale.y+0.25f);
			yield return new WaitForSecondsRealtime (0.01f);
		}
	}
	/// <summary>
	/// Spawns 15 trail copies at widening intervals. A realtime wait shorter than a frame lasts
	/// until the next frame, so the frame rate limits the spacing.
	/// </summary>
	IEnumerator GenTrail(){
		for (int i = 0; i < 2; i++) {
			yield return new WaitForSecondsRealtime (0.003125f);
		}
		for (int i = 0; i < 5; i++) {
			Instantiate (playerTrail, this.transform.position, Quaternion.identity);
			yield return new WaitForSecondsRealtime (0.00625f);
		}
		for (int i = 0; i < 5; i++) {
			Instantiate (playerTrail, this.transform.position, Quaternion.identity);
			yield return new WaitForSecondsRealtime (0.0125f);
		}
		for (int i = 0; i < 5; i++) {
			Instantiate (playerTrail, this.transform.position, Quaternion.identity);
			yield return new WaitForSecondsRealtime (0.025f);
		}
	}
	void Dash(){
		openMouth.enabled = true;
		// Called from FixedUpdate, so Time.deltaTime is the fixed step. For example, dashPower 500
		// with a 0.02 s step gives one force of 100 along the sprite's facing.
		playerRB.AddForce (playerSprite.transform.up * dashPower * 10 * Time.deltaTime);
	}
	IEnumerator Squish(){
		for (int i = 0; i < 10; i++) {
			playerSprite.transform.localScale = new Vector2 (playerSprite.transform.localScale.x - 0.05f, playerSprite.transform.localScale.y);
			yield return new WaitForSecondsRealtime (0.005f);
		}
		for (int i = 0; i < 10; i++) {
			playerSprite.transform.localScale = new Vector2 (playerSprite.transform.localScale.x + 0.05f, playerSprite.transform.localScale.y);
			yield return new WaitForSecondsRealtime (0.005f);
		}
	}
	IEnumerator RestartLevel(){
		// Each step adds a hundredth of the starting gap, so the fade takes about 100 steps, about
		// 5 s, from any starting alpha. For example, alpha 0.2 gives steps of 0.008.
		float dif = 1 - Panel.color.a;
		for (float i = Panel.color.a; i < 1f; i += dif / 100f) {
			Panel.color = new Color (Panel.color.r, Panel.color.g, Panel.color.b, Panel.color.a + dif / 100f);
			yield return new WaitForSecondsRealtime (0.05f);
		}
		Application.LoadLevel (2);
	}
	IEnumerator StartLevel(){
		Panel.color = new Color (Panel.color.r, Panel.color.g, Panel.color.b, 1f);
		// Goes from alpha 1 down by 0.01 every 0.04 s, about 101 steps or roughly 4 s.
		for (float i = 1f; i > -0.01f; i -= 0.01f) {
			Panel.color = new Color (Panel.color.r, Panel.color.g, Panel.color.b, Panel.color.a - 0.01f);
			yield return new WaitForSecondsRealtime (0.04f);
		}
	}
	void OnCollisionEnter2D (Collision2D other){
		if (isDashing == true) {
			if (other.gameObject.tag == "Enemy") {
				Destroy (other.gameObject);
				Instantiate (DeathBlock, this.transform.position, Quaternion.identity);
			}
		}
		// Without a dash, touching an enemy kills the player. The player object stays, but its
		// sprite, trail and collider go, and DeathScene only fades in the panel and text without
		// loading a scene.
		if (isDashing == false) {
			if (other.gameObject.tag == "Enemy") {
				print ("DEAD");
				Instantiate (PlayerDeathStuff, this.transform.position, Quaternion.identity);
				Instantiate (playerDeathExplosion, this.transform.position, Quaternion.identity);
				Destroy (PlayerSprite);
				TR.enabled = false;
				Col.enabled = false;
				StartCoroutine (DeathScene ());
			}
		}

	}

	IEnumerator DeathScene(){
		for (float f = 0f; f < 0.901; f += 0.01f) {
			Panel.color = new Color (Panel.color.r, Panel.color.g, Panel.color.b, Panel.color.a + 0.01f);
			yield return new WaitForSecondsRealtime (0.01f);
		}
		for (float k = 0f; k < 1f; k += 0.01f) {
			TheText.color = new Color (TheText.color.r, TheText.color.g, TheText.color.b, TheText.color.a + 0.01f);
			yield return new WaitForSecondsRealtime (0.01f);
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
