/*
 * Drives the game end to end through Program: each test builds a level with Program.Start, feeds
 * input lines to Program.Play, then finds objects by name or tag and checks their positions,
 * scales, colours and flags. Time moves only in whole 0.02 s frames, so each duration in a line
 * means round(seconds / 0.02) frames, and a check placed between two lines samples the state at
 * that frame. Start clears the scene and its routines but not the frame counter, so Time.time
 * keeps rising from one test to the next.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time: the engine's state is static.
public class GameTests {
	/// <summary>
	/// GameObject.Find sees only active objects of the current level, so a destroyed or hidden name
	/// gives null and reading .transform then throws.
	/// </summary>
	static Transform Find (string name) {
		return GameObject.Find (name).transform;
	}

	static T Find<T> (string name) where T : Component {
		return GameObject.Find (name).GetComponent<T> ();
	}

	/// <summary>
	/// Only the position changes; any velocity the object has is kept.
	/// </summary>
	static void Place (string name, float x, float y) {
		Find (name).position = new Vector3 (x, y, 0);
	}

	[Fact]
	public void TitleMenuShrinksTheTitleThenShowsTheMenu () {
		Program.Start (0);
		Menu menu = Find<Menu> ("Menu");
		// One second is 50 frames; by then the title has been scaled up to between 20 and 21 while
		// the texts, buttons and title animator are off.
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
		// Neither line runs a frame: "abc" lacks the five numbers and "jump" is no button word, so
		// the clock stays where it was.
		Assert.False (Program.Play ("abc"));
		Assert.False (Program.Play ("1 0 0 0 0 jump"));
		Assert.Equal (time, Time.time);
	}

	[Fact]
	public void LevelStartFadesThePanelAndBlinks () {
		Program.Start (2);
		// Four frames in, the eyes are already squeezed; after a further 1.94 s they are back to 1
		// and the panel is half faded.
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
		// One second of left stick (1, 0) must move the player 5 in x, the moveSpeed Build gives
		// it.
		Program.Play ("1 1 0 0 0");
		Assert.Equal (5f, Find ("Player").position.x, 3);
		Assert.Equal (1f, Find ("PlayerSprite").up.x, 3);
		// Five frames of right stick (0, -1) turn the sprite down; the next line turns it up again
		// while the left stick adds 0.5 in x.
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
		// One frame of restart; the old player is still found 5 s later, and a new one, back at
		// Build's x = 0, after a further 1.2 s.
		Program.Play ("0.02 0 0 0 0 restart");
		Program.Play ("5 0 0 0 0");
		Assert.Same (player, GameObject.Find ("Player"));
		Assert.InRange (Find<Image> ("Panel").color.a, 0.8f, 1f);
		Program.Play ("1.2 0 0 0 0");
		Assert.NotSame (player, GameObject.Find ("Player"));
		Assert.Equal (0f, Find ("Player").position.x);
		Assert.Equal (2, Application.loadedLevel);
	}

	[Fact]
	public void DashPushesAlongTheFacingOnceASecondWithItsTrail () {
		Program.Start (2);
		PlayerController player = Find<PlayerController> ("Player");
		// The right stick (1, 0) gives the facing that the dash pushes along.
		Program.Play ("0.1 0 0 1 0 dash");
		Assert.True (player.isDashing && player.DashNoise.isPlaying && Find ("PlayerSprite").localScale.x < 1);
		Program.Play ("0.5 0 0 1 0 dash");
		Assert.False (player.isDashing);
		// Counting by tag finds only the instantiated copies, since the trail prefab was taken out
		// of the scene; 15 after the first dash, 30 after the second.
		Assert.Equal (15, GameObject.FindGameObjectsWithTag ("Trail").Length);
		Assert.InRange (Find ("Player").position.x, 3f, 5f);
		Assert.Equal (-8f, Find ("Player").position.y, 3);
		Assert.Equal (1f, Find ("PlayerSprite").localScale.x, 3);
		Program.Play ("0.5 0 0 1 0 dash");
		Assert.True (player.isDashing);
		Program.Play ("0.5 0 0 1 0");
		Assert.Equal (30, GameObject.FindGameObjectsWithTag ("Trail").Length);
	}

	[Fact]
	public void OnlyADashIntoACellInfectsItThenItGrows () {
		Program.Start (2);
		// The player starts 3 below InfectionPoint1 and moves up through it for a second without
		// dashing, which must leave that cell clean.
		Place ("Player", 15, -3);
		Program.Play ("1 0 1 0 0");
		Assert.False (Find<InfectionPointScript> ("InfectionPoint1").isInfected);
		InfectionPointScript cell = Find<InfectionPointScript> ("InfectionPoint2");
		Place ("Player", -15, -3);
		// The same approach to InfectionPoint2, this time dashing upward, must infect it.
		Program.Play ("0.5 0 0 0 1 dash");
		Assert.True (cell.isInfected);
		Program.Play ("4 0 0 0 0");
		Assert.InRange (cell.infectionSize, 0.45f, 0.55f);
		Assert.Equal (1 + cell.infectionSize * 0.1f, Find ("InfectionPoint2Ring").localScale.x, 3);
		Assert.Equal (5 * cell.infectionSize, Find<Slider> ("InfectionBar").value, 1);
		Assert.InRange (cell.CellIn.color.b, 0.19f, 0.21f);
		Assert.InRange (cell.CellOut.color.r, 0.39f, 0.41f);
	}

	[Fact]
	public void AnEnemyWalksTheChainToItsCellAndCostsItAUnit () {
		Program.Start (2);
		Program.Play ("0.02 0 0 0 0");
		InfectionPointScript cell = Find<InfectionPointScript> ("InfectionPoint2");
		EnemyScript enemy = Find<EnemyScript> ("Enemy0");
		Assert.Same (cell, enemy.CurrObjective);
		cell.infectionSize = 5;
		bool passedPos1 = false;
		// Up to 300 steps of 0.1 s (30 s), stopping as soon as Enemy0 has been destroyed;
		// posCounter is sampled after each step to show the enemy reached the first chain point on
		// the way.
		for (int i = 0; i < 300 && GameObject.Find ("Enemy0") != null; i++) {
			Program.Play ("0.1 0 0 0 0");
			passedPos1 |= enemy.posCounter == 0;
		}
		Assert.True (passedPos1);
		// Reaching its cell must cost exactly one unit: 5 becomes 4, and the enemy is gone.
		Assert.Equal (4f, cell.infectionSize);
		Assert.Equal (2, GameObject.FindGameObjectsWithTag ("Enemy").Length);
	}

	[Fact]
	public void AnEnemyChasesThePlayerInSightAndGivesUpPastNine () {
		Program.Start (2);
		Program.Play ("1 0 0 0 0");
		EnemyScript enemy = Find<EnemyScript> ("Enemy0");
		Vector3 start = enemy.transform.position;
		// With the player 4 below the enemy, then 7.5 below, the enemy must keep the player as its
		// target; moved far away, the enemy must drop back to Pos1.
		Place ("Player", start.x, start.y - 4);
		Program.Play ("0.1 0 0 0 0");
		Assert.True (enemy.foundPlayer);
		Assert.Same (Find ("Player"), enemy.target1);
		Place ("Player", start.x, start.y - 7.5f);
		Program.Play ("0.1 0 0 0 0");
		Assert.True (enemy.foundPlayer);
		Place ("Player", 20, -20);
		Program.Play ("0.1 0 0 0 0");
		Assert.False (enemy.foundPlayer);
		Assert.Equal ("Pos1", enemy.target1.gameObject.name);
		Program.Play ("14 0 0 0 0");
		Assert.Equal (0, enemy.posCounter);
	}

	[Fact]
	public void ADashOrTheTrailKillsAnEnemy () {
		Program.Start (2);
		Program.Play ("0.02 0 0 0 0");
		Vector3 enemy = Find ("Enemy0").position;
		// A dash straight up from 3 below Enemy0 must kill it and leave a DeathBlock while the
		// player survives.
		Place ("Player", enemy.x, enemy.y - 3);
		Program.Play ("0.3 0 0 0 1 dash");
		Assert.Null (GameObject.Find ("Enemy0"));
		Assert.NotNull (GameObject.Find ("DeathBlock"));
		Assert.NotNull (GameObject.Find ("PlayerSprite"));

		// The level is rebuilt for the second case, in which the player dashes down and the enemy
		// that later meets the trail must die.
		Program.Start (2);
		Program.Play ("0.02 0 0 0 0");
		Place ("Player", 1, 8);
		Program.Play ("0.1 0 0 0 -1");
		Program.Play ("0.5 0 0 0 -1 dash");
		Program.Play ("7 0 0 0 0");
		Assert.Null (GameObject.Find ("Enemy1"));
		Assert.NotNull (GameObject.Find ("DeathEffect"));
		Assert.NotNull (GameObject.Find ("DeathBlock"));
	}

	[Fact]
	public void AnEnemyTouchingThePlayerOutsideADashKillsIt () {
		Program.Start (2);
		Program.Play ("4 0 0 0 0");
		PlayerController player = Find<PlayerController> ("Player");
		Vector3 enemy = Find ("Enemy0").position;
		// Placed 1.5 below the enemy, which is not yet an overlap, the player is left with no
		// input for 3 s.
		Place ("Player", enemy.x, enemy.y - 1.5f);
		Program.Play ("3 0 0 0 0");
		Assert.Null (GameObject.Find ("PlayerSprite"));
		Assert.False (player.TR.enabled || player.Col.enabled);
		Assert.NotNull (GameObject.Find ("PlayerDeathStuff"));
		Assert.NotNull (GameObject.Find ("PlayerDeathExplosion"));
		Program.Play ("4 0 0 0 0");
		Assert.True (player.Panel.color.a > 0.85f && player.TheText.color.a > 0.99f);
	}

	[Fact]
	public void BothCellsFullWinThenTheMenuLoads () {
		Program.Start (2);
		Program.Play ("0.02 0 0 0 0");
		// Both cells are set close to full, so the bar reaches 100 within 2 s.
		foreach (string name in new[] { "InfectionPoint1", "InfectionPoint2" }) {
			Find<InfectionPointScript> (name).isInfected = true;
			Find<InfectionPointScript> (name).infectionSize = 9.9f;
		}
		Text text = Find<Text> ("TheText");
		Program.Play ("2 0 0 0 0");
		Assert.Equal (100f, Find<Slider> ("InfectionBar").value);
		Program.Play ("4 0 0 0 0");
		Assert.EndsWith ("YOU WIN!", text.text);
		Program.Play ("4 0 0 0 0");
		Assert.True (text.color.a >= 1);
		Assert.Equal (2, Application.loadedLevel);
		// About 14 s after the win is set up, the title level 0 has been loaded.
		Program.Play ("4 0 0 0 0");
		Assert.Equal (0, Application.loadedLevel);
	}
}
