using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InfectionBar : MonoBehaviour {
	public Slider infectionBar;
	public Image Panel;
	public Text TheText;

	public InfectionPointScript Node01;
	public InfectionPointScript Node02;

	void Start () {
		infectionBar = gameObject.GetComponent<Slider>();
	}

	public void SmallInfect(){
		infectionBar.value += 0.003f;
	}

	public void MediumInfect(){
		infectionBar.value += 0.006f;
	}

	public void BigInfect(){
		infectionBar.value += 0.01f;
	}

	public void Ouch(){
		infectionBar.value -= 5;
	}

	void Update () {
		// Bar value is rebuilt from both cells each frame, which overwrites any change made by the
		// Infect and Ouch methods. With both cells at the cap of 10 it reaches 100, which the check
		// below takes as a win.
		infectionBar.value = Node01.infectionSize*5 + Node02.infectionSize*5;
		if (infectionBar.value >= 100) {
			print ("WINNER");
			// Update keeps running, so a new WinScene coroutine starts every frame the value stays
			// at 100.
			StartCoroutine (WinScene ());
		}
	}

	IEnumerator WinScene(){
		// About 91 steps of 0.001 alpha each, roughly 0.09 total, over about 2.7 seconds.
		for (float j = 0f; j < 0.901; j += 0.01f) {
			Panel.color = new Color (Panel.color.r, Panel.color.g, Panel.color.b, Panel.color.a + 0.001f);
			yield return new WaitForSecondsRealtime (0.03f);
		}
		TheText.text = "THE HUMANS WILL REMEMBER THIS DAY... \n YOU WIN!";
		for (float k = 0f; k < 1f; k += 0.01f) {
			TheText.color = new Color (TheText.color.r, TheText.color.g, TheText.color.b, TheText.color.a + 0.01f);
			yield return new WaitForSecondsRealtime (0.03f);
		}
		yield return new WaitForSecondsRealtime (4);

		Application.LoadLevel (0);
	}
}
