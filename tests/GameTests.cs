using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: the engine's state is static.
public class GameTests {
	static Transform Find (string name) {
		return GameObject.Find (name).transform;
	}

	static T Find<T> (string name) where T : Component {
		return GameObject.Find (name).GetComponent<T> ();
	}

	[Fact]
	public void TitleMenuShrinksTheTitleThenShowsTheMenu () {
		Program.Start (0);
		Menu menu = Find<Menu> ("Menu");
		Assert.True (Program.Play ("1 0 0 0 0"));
		Assert.False (menu.Infect.enabled || menu.button1.activeSelf || Find<Animator> ("Title").enabled);
		Assert.InRange (Find ("Title").localScale.x, 20f, 21f);
		Program.Play ("3 0 0 0 0");
		Assert.True (menu.Infect.enabled && menu.GiveUp.enabled && menu.Help.enabled && Find<Animator> ("Title").enabled);
		Assert.True (menu.button1.activeSelf && menu.button2.activeSelf && menu.button3.activeSelf);
		Assert.InRange (Find ("Title").localScale.x, -0.3f, 0f);
	}

	[Fact]
	public void AnUnreadableLineIsSkipped () {
		Program.Start (0);
		float time = Time.time;
		Assert.False (Program.Play ("abc"));
		Assert.False (Program.Play ("1 0 0 0 0 jump"));
		Assert.Equal (time, Time.time);
	}

	[Fact]
	public void LevelStartFadesThePanelAndBlinks () {
		Program.Start (2);
		Program.Play ("0.08 0 0 0 0");
		Assert.True (Find ("Eyes").localScale.y < 1);
		Program.Play ("1.94 0 0 0 0");
		Assert.Equal (1f, Find ("Eyes").localScale.y);
		Assert.InRange (Find<Image> ("Panel").color.a, 0.4f, 0.6f);
		Program.Play ("1.08 0 0 0 0");
		Assert.True (Find ("Eyes").localScale.y < 1);
		Program.Play ("1 0 0 0 0");
		Assert.InRange (Find<Image> ("Panel").color.a, -0.03f, 0.01f);
	}

	[Fact]
	public void LeftStickMovesAndAimsRightStickAims () {
		Program.Start (2);
		Program.Play ("1 1 0 0 0");
		Assert.Equal (5f, Find ("Player").position.x, 3);
		Assert.Equal (1f, Find ("PlayerSprite").up.x, 3);
		Program.Play ("0.1 0 0 0 -1");
		Assert.Equal (-1f, Find ("PlayerSprite").up.y, 3);
		Program.Play ("0.1 1 0 0 1");
		Assert.Equal (1f, Find ("PlayerSprite").up.y, 3);
		Assert.Equal (5.5f, Find ("Player").position.x, 3);
	}

	[Fact]
	public void RestartFadesOutAndLoadsTheLevelAgain () {
		Program.Start (2);
		Program.Play ("4.5 1 0 0 0");
		GameObject player = GameObject.Find ("Player");
		Program.Play ("0.02 0 0 0 0 restart");
		Program.Play ("5 0 0 0 0");
		Assert.Same (player, GameObject.Find ("Player"));
		Assert.InRange (Find<Image> ("Panel").color.a, 0.8f, 1f);
		Program.Play ("1.2 0 0 0 0");
		Assert.NotSame (player, GameObject.Find ("Player"));
		Assert.Equal (0f, Find ("Player").position.x);
		Assert.Equal (2, Application.loadedLevel);
	}
}
