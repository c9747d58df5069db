/*
 * Checks single rules apart from the story, each in a level with the intro skipped. Each test sets
 * states or positions by hand, or instantiates a round near its target. It then runs frames and
 * checks the printed hits, sounds and warnings, or the states that should, or should not, change.
 */
using UnityEngine;
using Xunit;
using static Game;

// The rules, branches and error paths the jobs rest on.
public class RuleTests
{
    [Fact]
    public void ADeadCharacterStaysDead()
    {
        Play(1, SkipIntro, 1.2f);
        // Once eDie is set, a later eNormal is expected to leave the state as it is.
        Monsty.state = Animator.StateID.eDie;
        Monsty.state = Animator.StateID.eNormal;
        Assert.Equal(Animator.StateID.eDie, Monsty.state);
    }

    [Fact]
    public void ARoundHitsOnlyTheFirstThingItMeets()
    {
        Play(1, SkipIntro, 1.2f);
        // Both characters stand on one spot so that the round could meet either of them, yet only
        // one HIT line is allowed.
        Vessel.transform.position = Monsty.transform.position;
        Round(Vessel.meleeRound, Vessel, Monsty.gameObject);
        var log = Run(0.3f);
        Assert.Equal(1, Count(log, "HIT "));

        // A round never given an owner must still hit without throwing, and must be gone within
        // four seconds.
        var stray = (GameObject)Object.Instantiate(Vessel.meleeRound); // no owner
        stray.transform.position = Monsty.transform.position;
        log = Run(0.1f);
        Assert.Contains("HIT Monsty", log);
        Assert.DoesNotContain("exception", log);
        Run(4);
        Assert.False(stray);
    }

    [Fact]
    public void TheAIKeepsAFreshRunTargetForFourSeconds()
    {
        Play(1, SkipIntro, 1.2f);
        Vessel.maxVelocity = 0; // it can't move, and every target is far from x = 100
        Vessel.transform.position = new Vector3(100, 0, -90);
        Vessel.state = Animator.StateID.eAIRunToPosition;
        // The first target is kept for four seconds; after 4.1 a new one is chosen, and that one
        // stays for the next second, still in eAIRunToPosition.
        var target = Vessel.runTarget;
        Run(4.1f);
        Assert.NotEqual(target, Vessel.runTarget);
        target = Vessel.runTarget;
        Run(1);
        Assert.Equal(target, Vessel.runTarget);
        Assert.Equal(Animator.StateID.eAIRunToPosition, Vessel.state);
    }

    [Fact]
    public void AHitKnocksMonstyUpAndItIsBackInControlASecondLater()
    {
        Play(1, SkipIntro + "1.2 Space\n1.3\n", 2);
        // A hit puts Monsty in the air above y 1, and a second later it is back on the floor in
        // eNormal.
        Round(Vessel.meleeRound, Vessel, Monsty.gameObject);
        Run(0.2f);
        Assert.Equal(Animator.StateID.eTakeHit, Monsty.state);
        Assert.True(Monsty.airMode);
        Assert.True(Monsty.transform.position.y > 1);
        Run(1);
        Assert.Equal(Animator.StateID.eNormal, Monsty.state);
        Assert.Equal(0, Monsty.transform.position.y);
    }

    [Fact]
    public void MonstyDiesOnceAndDropsOneCoin()
    {
        Play(1, SkipIntro, 1.2f);
        string log = "";
        for (int i = 0; i < 3; i++)
        {
            // Three melee hits, 0.3 seconds apart: two hurt sounds, one death and one coin. The
            // third hit lands on a dead Monsty.
            Round(Vessel.meleeRound, Vessel, Monsty.gameObject);
            log += Run(0.3f);
        }
        Assert.Equal(Animator.StateID.eDie, Monsty.state);
        Assert.Equal(1, Count(log, "sound: monstyDies"));
        Assert.Equal(2, Count(log, "sound: monstyHurt")); // not the hit after its death
        Assert.NotNull(GameObject.Find("Coin(Clone)"));
    }

    [Fact]
    public void TheStrawOnlyStopsTheVesselWhileItIsEntering()
    {
        Play(1, SkipIntro, 1.2f);
        // The Vessel placed on the straw while the story is at Start only prints a warning, and no
        // state changes.
        Vessel.transform.position = GameObject.Find("Straw").transform.position;
        var log = Run(0.5f);
        Assert.Contains("warning: Straw", log);
        Assert.Equal(Director.StateID.Start, Director.inst.state);
        Assert.Equal(Animator.StateID.eStart, Vessel.state);
    }

    [Fact]
    public void TheChestOnlyOpensForAnAttack()
    {
        Play(1, SkipIntro + "1.2 Up\n1.3\n", 2.5f);
        var chest = Director.inst.chest;
        // Without an attack, Monsty standing at the chest leaves the lid at eAnimWalk, closed, and
        // no open sound plays.
        Monsty.transform.position = new Vector3(chest.transform.position.x, 0, chest.transform.position.z);
        var log = Run(1);
        Assert.Equal(Animator.AnimID.eAnimWalk, chest.newAnim);
        Assert.DoesNotContain("openChest", log);
    }
}
