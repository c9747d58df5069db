/*
 * Plays the example's level through Game's helpers and checks one job of the game in each test.
 * Most tests call Game.Play, which builds the level again for a seed and feeds it a key script up
 * to a time. They then call Run to add frames until a condition holds, and compare the captured
 * printout with InOrder, Contains or Count. Some tests also set state, positions or held keys by
 * hand between runs. The scene is one per process, so each test begins by building the level
 * again.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// One test a job, through the level the example builds.
public class JobTests
{
    [Fact]
    public void IntroPrintsTheConsoleRezzesEveryListedObjectThenHandsOverControl()
    {
        var log = Play(1, "", 25);
        var rezzer = GameObject.Find("Master").GetComponent<Rezzer>();
        // The expected printout is built from the Rezzer's own lists: the first console text, then
        // each listed object indented by four spaces, then the second text. Each is a Terminal
        // line ending in a newline, and a line starting with * is expected as an empty Terminal
        // line. InOrder needs only this order, so other output may sit between the lines.
        InOrder(log, rezzer.consoleText1.Concat(rezzer.list.Select(o => "    " + o.name)).Concat(rezzer.consoleText2)
            .Select(line => line.StartsWith("*") ? "Terminal> \n" : "Terminal> " + line + "\n").ToArray());
        // The seventh line of the second text carries the difficulty's name between the arrows, so
        // it must match DifficultyName as it is at run time.
        Assert.Equal("Player skill level option >>>" + Director.inst.DifficultyName() + "<<<", rezzer.consoleText2[6]);
        // After 25 seconds the console object is gone, each listed object is found by its name as
        // that same instance, and Monsty takes input.
        Assert.Null(GameObject.Find("Console"));
        Assert.All(rezzer.list, o => Assert.Same(o, GameObject.Find(o.name)));
        Assert.True(Monsty.inputEnabled);
    }

    [Fact]
    public void QEndsTheIntroAtOnceAndLaterBringsTheVessel()
    {
        // With SkipIntro's Q, 1.2 seconds are enough: no Terminal line is printed, yet the console
        // is gone and the objects are in place, while the story still waits in Start.
        var log = Play(1, SkipIntro, 1.2f);
        Assert.DoesNotContain("Terminal>", log);
        Assert.Null(GameObject.Find("Console"));
        Assert.All(GameObject.Find("Master").GetComponent<Rezzer>().list, o => Assert.Same(o, GameObject.Find(o.name)));
        Assert.True(Monsty.inputEnabled);
        Assert.Equal(Director.StateID.Start, Director.inst.state);

        // A second Q at 3 seconds, after the intro is over, moves the story on to the ceiling
        // debris that comes before the Vessel's entry.
        log = Play(1, SkipIntro + "3 Q\n3.1\n", 3.2f);
        Assert.Equal(Director.StateID.CeilingDebrisBeforeVesselEntry, Director.inst.state);
        Assert.Contains("sound: ceilingCrumbles", log);
    }

    [Fact]
    public void ArrowsMoveMonstyAndSpaceFiresAMeleeRoundTheWayItFaces()
    {
        // With Right in the script from 1.5 to 2.8 seconds, Monsty ends back in eNormal with x
        // above -160.
        Play(1, SkipIntro + "1.5 Right\n2.8\n", 3.4f);
        Assert.Equal(Animator.StateID.eNormal, Monsty.state);
        Assert.True(Monsty.transform.position.x > -160);
        // Space goes straight into Player.keys, outside any script, for the frames that Run adds.
        Player.keys.Add(KeyCode.Space);
        GameObject round = null;
        // The condition stores the round it finds so that it can be checked afterwards. If no
        // round appears within a second, round stays null and the velocity check throws.
        var log = Run(1, () => (round = GameObject.Find("MeleeRound(Clone)")) != null);
        Assert.Contains("sound: monstyAttack", log);
        Assert.True(round.rigidbody.velocity.x > 0);

        // Without a StopParticles child, walking and running still work.
        Level.Build(1);
        // Detaching the StopParticles child makes its path lookup fail. The script is then played
        // through Capture and Program.Play directly, because Game.Play would call Level.Build
        // again.
        GameObject.Find("Characters/Monsty/StopParticles").transform.parent = null;
        var walked = Capture(() => Program.Play(new StringReader(SkipIntro + "1.5 Right\n2.8\n"), 3.4f));
        Assert.DoesNotContain("exception", walked);
        Assert.Contains("Switch Anim --> " + Animator.AnimID.eAnimRun, walked);
    }

    [Fact]
    public void MonstyStandingStillOnTheStrawFallsAsleepAndAKeyWakesIt()
    {
        // Stopped at 1.6 and checked at 2.5 seconds, Monsty is still awake.
        Play(1, SkipIntro + "1.5 Right\n1.6\n", 2.5f);
        Assert.Equal(Animator.StateID.eNormal, Monsty.state);
        // Standing still from 4.4 to 8 seconds ends in eSleep, with snoring.
        var log = Play(1, SkipIntro + "1.5 Right\n2.8\n3.8 Left\n4.4\n", 8);
        Assert.Contains("sound: snoring", log);
        Assert.Equal(Animator.StateID.eSleep, Monsty.state);
    }

    [Fact]
    public void MonstyAttackingTheChestOpensItsLidAndLeavingClosesIt()
    {
        Play(1, SkipIntro, 1.2f);
        var chest = Director.inst.chest;
        // Monsty is placed on the floor at the chest's x and z so that Space attacks it. Run stops
        // as soon as the lid's newAnim turns to eAnimRun, the open state here.
        Monsty.transform.position = new Vector3(chest.transform.position.x, 0, chest.transform.position.z);
        Player.keys.Add(KeyCode.Space);
        var log = Run(2, () => chest.newAnim == Animator.AnimID.eAnimRun);
        Assert.Equal(Animator.StateID.eAttack, Monsty.state);
        Assert.Contains("sound: openChest", log);
        // Space is cleared first so that the attack ends. Down then moves Monsty away, and the lid
        // goes back to eAnimWalk, closed.
        Player.keys.Clear();
        Player.keys.Add(KeyCode.DownArrow);
        log = Run(2);
        Assert.Equal(Animator.AnimID.eAnimWalk, chest.newAnim);
        Assert.Contains("sound: chestClose", log);
    }

    [Fact]
    public void TheStoryRunsFromTheStartThroughTheOverlaysToCombat()
    {
        // Q at 2 seconds ends the intro early, and 28 seconds reach combat.
        var log = Play(1, SkipIntro + "2 Q\n2.1\n", 28);
        string[] states = { "Start -> CeilingDebrisBeforeVesselEntry", "-> MonstyStartRunToPositionOnVesselEntry", "-> MonstyRunToPositionOnVesselEntry",
            "-> VesselEntering", "VesselEntering -> Overlay", "-> AfterOverlay0", "-> Overlay", "-> AfterOverlay1", "-> Overlay", "-> AfterOverlay2",
            "-> Overlay", "-> AfterOverlay3", "-> Overlay", "Overlay -> Combat" };
        // Transitions print as "From -> To", so a bare "-> X" matches any source state.
        InOrder(log, states);
        InOrder(log, "sound: ceilingBreaks", "sound: vesselFall", "sound: vesselGenericOuch", "sound: monstyHuh1", "sound: cursePettyLife",
            "sound: monstyHuh2", "sound: cursePrepareToDie", "sound: fightMusic");
        // Counting "-> Overlay" with its newline gives five entries into Overlay: four before
        // AfterOverlay0 to 3 and one before Combat.
        Assert.Equal(5, Count(log, "-> Overlay\n"));
        Assert.Equal(Director.StateID.Combat, Director.inst.state);
    }

    [Fact]
    public void AHitTakesEnergyByTheDifficultysFactorAndTheBarsFollow()
    {
        Play(1, SkipIntro + "2 Q\n2.1\n", 20);
        // Runs until combat starts, then a little more.
        Run(10, () => Director.inst.state == Director.StateID.Combat);
        Run(0.02f);
        Assert.Equal(0, Director.inst.difficulty); // Easy: Monsty takes double, the Vessel half
        var bar = GameObject.Find("HealthBar").renderer.material;
        // Full energy: 2/3 + 1/3 = 1.
        Assert.Equal(2 / 3f + 1 / 3f, bar.mainTextureOffset.x, 4);

        // A Vessel melee round placed 20 units above Monsty.
        Round(Vessel.meleeRound, Vessel, Monsty.gameObject);
        var log = Run(0.04f);
        Assert.Contains("HIT Monsty", log);
        Assert.Contains("sound: monstyHurt", log);
        // After one melee hit on Easy: 2/3 + (1 - 0.3 * 2) / 3 = 0.6667 + 0.1333 = 0.8.
        Assert.Equal(2 / 3f + (1 - 0.3f * 2) / 3, bar.mainTextureOffset.x, 4);
        Assert.Equal(Animator.StateID.eTakeHit, Monsty.state);

        // A fireball owned by Monsty lands on the Vessel, which takes half on Easy. It is expected
        // to show four full hearts and one half heart.
        Round(Vessel.fireballRound, Monsty, Vessel.gameObject, "Fireball");
        log = Run(0.04f);
        Assert.Contains("sound: vesselHurt", log);
        var hearts = Enumerable.Range(1, 5).Select(i => GameObject.Find("LifeBar/Heart" + i).guiTexture.texture.name);
        Assert.Equal(new[] { "FullHeart", "FullHeart", "FullHeart", "FullHeart", "HalfHeart" }, hearts);
    }

    [Fact]
    public void WhenMonstyDiesTheVesselTakesTheLootAndWalksOut()
    {
        var log = Play(1, SkipIntro + "2 Q\n2.1\n", 30);
        // After the 30 scripted seconds, up to 120 more seconds run until EndGame.
        log += Run(120, () => Director.inst.state == Director.StateID.EndGame);
        InOrder(log, "sound: monstyDies", "Combat -> VesselWins", "-> PauseBeforeCoinGet", "sound: vesselVictory", "-> WaitForVesselToGetCoin",
            "sound: pickupCoin", "-> VesselGotoChest", "-> TheChestOpens", "sound: openChest", "-> PauseOnRevealedKey", "-> VesselGotoBookcase",
            "-> BookcaseOverlay", "sound: pageTurn", "-> VesselToDoor", "sound: doorOpen", "-> VesselThroughDoor", "-> VesselExit", "-> EndGame");
        // The coin and the key are gone from the room and shown as the first two inventory slots,
        // and the Vessel is past the door.
        Assert.Null(GameObject.Find("Coin(Clone)"));
        Assert.Null(GameObject.Find("Key"));
        Assert.Equal("HudCoin", GameObject.Find("Hud/Inventory/1").guiTexture.texture.name);
        Assert.Equal("HudKey", GameObject.Find("Hud/Inventory/2").guiTexture.texture.name);
        Assert.True(Vessel.transform.position.x > GameObject.Find("door").transform.position.x);
        Assert.True(Director.inst.vesselWins);
        Assert.DoesNotContain("exception", log);
        // Two more seconds: the Hud is back at its off height of 84 / Screen.height, and the
        // console prints a * line.
        log = Run(2);
        Assert.Equal(84f / Screen.height, GameObject.Find("Hud").transform.position.y, 3);
        Assert.Contains("Terminal> *", log);
    }

    [Fact]
    public void WhenTheVesselDiesMonstyWins()
    {
        // Seed 2 with the example's fight script. The path is resolved from the test build's base
        // directory, so the example folder must sit four levels above it.
        var log = Play(2, File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "../../../../example/fight.txt")), 300);
        var rezzer = GameObject.Find("Master").GetComponent<Rezzer>();
        // "error: END" is expected last, after the first line of the fourth console text.
        InOrder(log, "HIT Vessel", "sound: vesselHurt", "HIT Vessel", "Combat -> MonstyWins", "sound: dropSword", "sound: vesselDies",
            "sound: gameOverMusic", "MonstyWins -> Overlay", "Overlay -> EndGame", "Terminal> " + rezzer.consoleText4[0], "error: END");
        Assert.DoesNotContain("VesselWins", log);
        Assert.DoesNotContain("exception", log);
        Assert.True(Player.quit);
    }

    [Fact]
    public void TheEndSequenceBringsTheConsoleBackPrintsTheOutcomeDeRezzesAndQuits()
    {
        Play(1, SkipIntro, 1.2f);
        var rezzer = GameObject.Find("Master").GetComponent<Rezzer>();
        // The private terminal and its start x are read by reflection, to check that the end
        // brings back the same object at the same x.
        var terminal = Field<GameObject>(rezzer, "consoleTerminal");
        Director.inst.vesselWins = true;
        // vesselWins is set by hand and StartEnd is called directly, skipping combat. Its
        // immediate output and 60 seconds of frames are joined into one log.
        var log = Capture(rezzer.StartEnd) + Run(60);
        // Expected: a * line, the third text, the listed objects in reverse order, the fifth text,
        // then "error: END". Entries that already start with Terminal keep their form, and the
        // others get the prefix and a newline.
        InOrder(log, new[] { "Terminal> *" }.Concat(rezzer.consoleText3).Concat(rezzer.list.Reverse().Select(o => "    " + o.name))
            .Concat(rezzer.consoleText5).Select(line => line.StartsWith("Terminal") ? line : "Terminal> " + line + "\n").Append("error: END").ToArray());
        Assert.Same(terminal, GameObject.Find("Console/Terminal"));
        Assert.Equal(Field<float>(rezzer, "consoleStartx"), terminal.transform.position.x, 3);
        // Every listed object is de-rezzed, and the player has quit.
        Assert.All(rezzer.list, o => Assert.Null(GameObject.Find(o.name)));
        Assert.True(Player.quit);
    }
}
