using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scene is one per process, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's level through the stand-in's frames and keeps what it printed.
static class Game
{
    /// <summary>
    /// Key script most tests use so that Q ends the intro near its start.
    /// </summary>
    public const string SkipIntro = "1 Q\n1.1\n";

    // Builds the level with a seed and plays it with these keys up to `until` seconds.
    public static string Play(int seed, string keys, float until)
    {
        Level.Build(seed);
        return Capture(() => Program.Play(new StringReader(keys), until));
    }

    // More frames of the running level, until `done` or the seconds run out.
    public static string Run(float seconds, Func<bool> done = null)
    {
        return Capture(() =>
        {
            // The frame count is seconds divided by Player.step, and `done` is checked before each
            // frame, so a condition that is already true runs no frame.
            for (int i = 0; i < seconds / Player.step && !(done?.Invoke() ?? false); i++) Player.Frame();
        });
    }

    // What `play` prints.
    public static string Capture(Action play)
    {
        // Console.Out is put back in finally, so an exception in `play` cannot leave later tests
        // writing into this test's log.
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { play(); }
        finally { Console.SetOut(output); }
        return log.ToString();
    }

    public static T Field<T>(object o, string name)
    {
        // Reads private fields too. A wrong name gives no FieldInfo, and the call then throws
        // instead of returning a default.
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
    }

    // Each part is printed, in this order.
    public static void InOrder(string log, params string[] parts)
    {
        int at = 0;
        foreach (var part in parts)
        {
            // Each search starts after the previous match, so a part listed twice must be printed
            // twice.
            int found = log.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(found >= 0, "missing, or out of order: " + part);
            at = found + part.Length;
        }
    }

    /// <summary>
    /// Counts non-overlapping occurrences; a log without `part` gives 0.
    /// </summary>
    public static int Count(string log, string part) => log.Split(part).Length - 1;

    public static Animator Monsty => Director.inst.monsty;
    public static Animator Vessel => Director.inst.vessel;

    // A weapon round from `prefab`, fired by `owner`, at `target`.
    public static GameObject Round(UnityEngine.Object prefab, Animator owner, GameObject target, string type = "Melee")
    {
        var round = (GameObject)UnityEngine.Object.Instantiate(prefab);
        // The round starts 20 units above the target.
        round.transform.position = target.transform.position + new Vector3(0, 20, 0);
        round.GetComponent<WeaponRound>().SetOwner(owner.gameObject, type);
        return round;
    }
}
