/*
 * Plays the menu intro: the title shrinks from a large scale, and then its Animator, the three
 * labels and the three buttons are switched on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
	public Text Title, Infect, GiveUp, Help;
	public GameObject button1, button2, button3;
	Animator titleAnim;
	// Use this for initialization
	void Start () {
		// The first shrink step runs inside StartCoroutine, before the scale is set to 30. The
		// remaining 151 steps take the title from 30 to -0.2.
		StartCoroutine (StartSequence ());
		titleAnim = GameObject.Find ("Title").GetComponent<Animator>();
		titleAnim.enabled = false;
		Infect.enabled = false;
		GiveUp.enabled = false;
		Help.enabled = false;
		button1.SetActive(false);
		button2.SetActive(false);
		button3.SetActive(false);
		Title.transform.localScale = new Vector2 (30f, 30f);
	}
	IEnumerator StartSequence(){
		for (int i = 0; i < 120+32; i++) {
			Title.transform.localScale = new Vector2 (Title.transform.localScale.x - 0.2f, Title.transform.localScale.y - 0.2f);
			yield return new WaitForSecondsRealtime (0);
		}
		titleAnim.enabled = true;
		Infect.enabled = true;
		GiveUp.enabled = true;
		Help.enabled = true;
		button1.SetActive (true);
		button2.SetActive (true);
		button3.SetActive (true);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
