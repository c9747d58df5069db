/*
 * Checks the math helpers and the small state machine without building a level, by feeding fixed
 * inputs and comparing exact values. The curve tests vary one constructor argument at a time
 * against the same 0 to 1 and 0 to 10 ranges, so each expected value shows what that one argument
 * changes. The state machine test counts the order in which its states run across Exec calls and
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void NtsfBendsBetweenItsRangesByKSplitsFlipAndBypass()
    {
        // With a zero third argument, 0.5 maps to 5, and 2, past the range, to 10.
        var linear = new NTSF(0, 1, 0, 0, 10, 0, 0, false);
        Assert.Equal(5f, linear.f(0.5f), 4);
        Assert.Equal(10f, linear.f(2), 4);
        // With 5 as the third argument, 0, 0.5 and 1 still give 0, 5 and 10, while 0.25 rises to
        // 4.2857. With -5 it falls to 0.7143, and with the last argument true it gives 5.7143,
        // which is 10 - 4.2857.
        var soft = new NTSF(0, 1, 5, 0, 10, 0, 0, false);
        Assert.Equal((0f, 5f, 10f), (soft.f(0), soft.f(0.5f), soft.f(1)));
        Assert.Equal(4.2857f, soft.f(0.25f), 3);
        Assert.Equal(0.7143f, new NTSF(0, 1, -5, 0, 10, 0, 0, false).f(0.25f), 3);
        Assert.Equal(5.7143f, new NTSF(0, 1, 5, 0, 10, 0, 0, true).f(0.25f), 3);
        // A 1 as the sixth or the seventh argument gives 3.3333 at the midpoint either way.
        Assert.Equal(3.3333f, new NTSF(0, 1, 0, 0, 10, 1, 0, false).f(0.5f), 3);
        Assert.Equal(3.3333f, new NTSF(0, 1, 0, 0, 10, 0, 1, false).f(0.5f), 3);
        // With bypass set, the third argument and the range's end are not applied: 0.25 gives 2.5
        // and 2 gives 20.
        var bypass = new NTSF(0, 1, 5, 0, 10, 0, 0, false) { bypass = true };
        Assert.Equal(2.5f, bypass.f(0.25f), 4);
        Assert.Equal(20f, bypass.f(2), 4);
    }

    [Fact]
    public void GameMathBendsBothWaysAndNormalisesRanges()
    {
        // 1 stays 1. 0.5 gives 1/3 with 1 and 2/3 with -1, and -0.5 gives -1/3. NormRange gives
        // 0.5 inside its range and 1 or 0 outside it.
        Assert.Equal(1f, GameMath.NTSF(1, 3), 4);
        Assert.Equal(1 / 3f, GameMath.NTSF(0.5f, 1), 4);
        Assert.Equal(2 / 3f, GameMath.NTSF(0.5f, -1), 4);
        Assert.Equal(-1 / 3f, GameMath.NTSF(-0.5f, 1), 4);
        Assert.Equal((0.5f, 1f, 0f), (GameMath.NormRange(5, 0, 10), GameMath.NormRange(20, 0, 10), GameMath.NormRange(-5, 0, 10)));
    }

    [Fact]
    public void MovingAveragesTakeEachValueByOneStep()
    {
        var f = new MovingAverage_float();
        // The numbers fit each Next moving a tenth of the way from 0: 0 to 1, then 1 to 1.9.
        Assert.Equal(1f, f.Next(10), 4);
        Assert.Equal(1.9f, f.Next(10), 4);
        Assert.Equal(1.9f, f.Get(), 4);
        // With steps = 2 each Next goes half the way: 0 to (1, 2, 3), then to (1.5, 3, 4.5). Get
        // returns that last result.
        var v = new MovingAverage_Vector3 { steps = 2 };
        v.Next(new Vector3(2, 4, 6));
        var a = v.Next(new Vector3(2, 4, 6));
        Assert.Equal((1.5f, 3f, 4.5f), (a.x, a.y, a.z));
        Assert.Equal(a, v.Get());
    }

    [Fact]
    public void TheStateMachineSubsReturnsToTheCallerPausesAndJumps()
    {
        Player.NewLevel();
        var ran = new List<string>();
        var driver = new State();
        State.Ptr b = () => { ran.Add("B"); driver.Return(); };
        State.Ptr f = () => { ran.Add("F"); driver.Return(); };
        State.Ptr e = () => { ran.Add("E"); driver.Jump(f); };
        State.Ptr d = () => { ran.Add("D"); driver.Sub(e, () => ran.Add("X")); };
        State.Ptr c = () => { ran.Add("C"); driver.Sub(new State.Pause(1), d); };
        // Sub runs its first state and goes on to the second once that one returns. Ten Exec calls
        // therefore run A, B and C, and C's one-second Pause holds back D.
        driver.ptr = () => { ran.Add("A"); driver.Sub(b, c); };
        for (int i = 0; i < 10; i++) driver.Exec();
        Assert.Equal(new[] { "A", "B", "C" }, ran);
        // The 52 frames end the pause. The next Exec calls run D, E, and then F, which E reaches
        // by Jump.
        for (int i = 0; i < 52; i++) Player.Frame();
        for (int i = 0; i < 10; i++) driver.Exec();
        Assert.Equal(new[] { "A", "B", "C", "D", "E", "F" }, ran);
    }
}
