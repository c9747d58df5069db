// The Unity player's part for Monsty, on the UnityEngine stand-in: builds the level in code, with the
// values a designer would set in Unity's inspector (art is blank placeholders), then runs its frames
// with the keys read from standard input, until Application.Quit() or the time limit.
//   dotnet run --project example -- [seconds] [seed] < keys     each line: <seconds> <keys held from then on>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Main runs Level.Build to completion before Play reads a single input line; Play takes any
/// TextReader, so once a level is built a caller can feed it a StringReader instead of standard
/// input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Key names accepted in the input script, matched case-sensitively; "left" or any unknown name
    /// throws KeyNotFoundException, and only when Play reaches that line's time, not while reading
    /// it.
    /// </summary>
    static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode> {
        ["Left"] = KeyCode.LeftArrow, ["Right"] = KeyCode.RightArrow, ["Up"] = KeyCode.UpArrow,
        ["Down"] = KeyCode.DownArrow, ["Space"] = KeyCode.Space, ["Q"] = KeyCode.Q };

    /// <summary>
    /// args[0] is the limit in seconds, read with the invariant culture so "2.5" parses the same
    /// under every locale; args[1] is the seed, read with the current culture. With no arguments
    /// the limit is 600 and no seed is set. The seed is parsed before the level is built and the
    /// limit only after, so a bad limit throws FormatException with the level already built.
    /// </summary>
    public static void Main(string[] args)
    {
        // The seed is the second argument, so it can only be given together with a limit.
        Level.Build(args.Length > 1 ? int.Parse(args[1]) : (int?)null);
        Play(Console.In, args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 600);
    }

    /// <summary>
    /// Reads the whole input to its end before the first frame, so keys cannot be typed while it
    /// runs; each frame then applies the key changes that are due and calls Player.Frame. Frame k
    /// stands for time k * Player.step: with a step of 0.5 and a limit of 2, frames 0 to 4 run,
    /// five in all, unless Player.quit is set first.
    /// </summary>
    public static void Play(TextReader input, float limit)
    {
        // Each entry holds a start time and the whole set of keys held from then on, not a press
        // or a release.
        var changes = new List<(float time, string[] keys)>();
        for (string line; (line = input.ReadLine()) != null;)
        {
            // Only spaces separate words, and a run of them counts as one; a blank or all-space
            // line is skipped, but a tab stays inside a word, so a time followed by a tab instead
            // of a space fails float.Parse with FormatException.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // words[1..] is empty for a line holding only a time, which releases every key at that
            // time: "3 Left Space" holds both from 3 s and a later "5" lets them go. Lines keep
            // file order and are never sorted.
            if (words.Length > 0) changes.Add((float.Parse(words[0], CultureInfo.InvariantCulture), words[1..]));
        }
        // Index of the first change not yet applied; it only grows, so each line takes effect
        // once, and a line whose time is earlier than the line above it takes effect right after
        // that one.
        int next = 0;
        // The limit is inclusive, so a frame whose time equals it still runs; Player.quit is
        // tested before each frame, so the frame that sets it is the last.
        for (int frame = 0; !Player.quit && frame * Player.step <= limit; frame++)
        {
            // Applies every change whose time has come, in file order, and a line at time 0
            // applies before frame 0; when several are due in one frame only the last one's keys
            // remain, since each clears the set first.
            for (; next < changes.Count && changes[next].time <= frame * Player.step; next++)
            {
                Player.keys.Clear();
                foreach (var key in changes[next].keys) Player.keys.Add(Keys[key]);
            }
            // Runs after this frame's changes, so a change is seen by the first frame whose time
            // is at or past its own.
            Player.Frame();
        }
    }
}

/// <summary>
/// Every new GameObject adds itself to Player.scene as it is made, so the order of the calls here
/// is the scene's order, and GameObject.Find, which walks that list, returns the first-built active
/// match: Find("Crate") gives the crate under FakeSet, made before the one under RealSet.
/// </summary>
public static class Level
{
    // Builds the level as Unity loads it; a seed makes the run repeatable.
    public static void Build(int? seed)
    {
        Player.NewLevel();
        if (seed.HasValue) Random.seed = seed.Value;

        var master = new GameObject("Master");
        var director = master.AddComponent<Director>();
        var rezzer = master.AddComponent<Rezzer>();
        var audio = master.AddComponent<GameAudio>();

        // Camera.main returns the camera of the active object with this tag, which makes this the
        // main camera.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(-123, 100, 50);
        camera.AddComponent<Camera>();
        // BlurEffect, Vignetting and ContrastEnhance start disabled; NoiseEffect and Fisheye are
        // left enabled.
        camera.AddComponent<BlurEffect>().enabled = false;
        camera.AddComponent<Vignetting>().enabled = false;
        camera.AddComponent<ContrastEnhance>().enabled = false;
        camera.AddComponent<NoiseEffect>();
        camera.AddComponent<Fisheye>();

        var console = new GameObject("Console");
        // Whatever is appended to this GUIText's text is printed a line at a time with "Terminal>
        // " in front.
        Make("Terminal", console, 0.05f, 0.95f, 0).AddComponent<GUIText>();
        // Opaque black, since alpha is 1.
        Make("Grey", console, 0, 0, 0).AddComponent<GUITexture>().color = new Color(0, 0, 0, 1);

        // The floor box is centred on the object, so at y -5 with height 10 it spans y -10 to 0:
        // its top face is at y 0.
        var floor = Make("Floor", null, -123, -5, -92);
        floor.tag = "Floor";
        Box(floor, 0, 0, 240, 10, 120);
        // The straw has a trigger box but no Rigidbody; Physics.Step skips any pair whose two
        // sides have the same body, none included, so only a collider with a body, such as
        // Monsty's, can raise trigger messages with it. The box spans x -210 to -170, y 0 to 20
        // and z -107 to -77.
        var straw = Make("Straw", null, -190, 10, -92);
        Box(straw, 0, 0, 40, 20, 30).isTrigger = true;

        var fakeSet = new GameObject("FakeSet");
        // Both sets get a crate at the same place: the FakeSet one is a plain body, the RealSet
        // one an animated prop.
        Crate(fakeSet, false);
        var realSet = new GameObject("RealSet");
        Crate(realSet, true);

        Make("CeilingParticlesSmall", null, -190, 120, -92).AddComponent<ParticleSystem>();
        Make("CeilingParticlesLarge", null, -190, 120, -92).AddComponent<ParticleSystem>();

        // The chest's parts are placed relative to the chest at (-60, 0, -45): the top's trigger
        // 15 up, the key 20 up and OTT 30 up.
        var chest = Make("Chest", null, -60, 0, -45);
        var chestTop = Make("ChestTop", chest, 0, 15, 0);
        Box(chestTop, 0, 0, 30, 30, 20).isTrigger = true;
        var chestAnimator = Prop(chestTop, Sheet("ChestClosed", 1, 0), Sheet("ChestOpen", 4, 0.2f, true));
        var key = Make("Key", chest, 0, 20, 0);
        var keyAnimator = Prop(key, Sheet("Key", 1, 0));
        var ott = Make("OTT", chest, 0, 30, 0);
        Make("Sparkles", ott, 0, 0, 0).AddComponent<ParticleSystem>();
        // Deactivated after its Sparkles child is made, so both are inactive in the hierarchy and
        // GameObject.Find returns null for either until OTT is set active again.
        ott.SetActive(false);

        // The box is centred 40 up with height 82, so it spans y -1 to 81 and dips 1 unit below
        // the floor's top; with the bookcase's body on one side and none on the floor's,
        // Physics.Step finds the pair overlapping from the first step.
        var bookcase = Make("Bookcase", null, -200, 0, -40);
        Box(bookcase, 0, 40, 40, 82, 10);
        Body(bookcase, 10);
        bookcase.AddComponent<SelfRighting>();
        bookcase.AddComponent<NoFrictionWithFloor>().otherObject = floor;

        var door = Make("door", null, -15, 0, -70).AddComponent<Door>();
        door.openCurve = Curve(0, 1, 2, 0, 90);
        door.targetAngle = 90;
        door.timeToOpen = 2;

        var hud = new GameObject("Hud").AddComponent<Hud>();
        hud.easeOn = Curve(0, 1, 3, 1, 0);
        hud.easeOff = Curve(0, 1, 3, 0, 1);
        var inventory = Make("Inventory", hud.gameObject, 0, 0, 0);
        // GameObject.Find("Hud/Inventory/1") reaches this slot by matching names from the last
        // part up through the parents; it matches on that suffix alone, so "Inventory/1" finds it
        // too.
        Make("1", inventory, 0.8f, 0.9f, 0).AddComponent<GUITexture>();
        Make("2", inventory, 0.9f, 0.9f, 0).AddComponent<GUITexture>();
        var lifeBar = Make("LifeBar", hud.gameObject, 0, 0, 0);
        // Heart1 to Heart5 sit at x 0.05 to 0.25 in steps of 0.05, all at y 0.9.
        for (int i = 1; i <= 5; i++) Make("Heart" + i, lifeBar, 0.05f * i, 0.9f, 0).AddComponent<GUITexture>();
        Make("HealthBar", hud.gameObject, 0, 0, 0).AddComponent<Renderer>().material = new Material { name = "HealthBar" };

        // Targets sits at the origin, so each target's numbers are its world position; Characters
        // sits at x -123, so Monsty's local x -67 puts it at world x -190, the straw's x.
        var targets = new GameObject("Targets");
        var characters = Make("Characters", null, -123, 0, 0);
        // Monsty's box, centred at world (-190, 20, -92), lies inside the straw's trigger box from
        // the start, and its bottom at y 2 clears the floor's top at y 0.
        var monsty = Character(characters, "Monsty", -67, 0, -92, floor);
        // The Vessel starts 150 up, at the same world point as its VesselStart target, and its
        // body's FreezePositionY zeroes y velocity, so physics alone never brings it down.
        var vessel = Character(characters, "Vessel", -67, 150, -92, floor);
        Make("BumpParticles", monsty.gameObject, 0, 0, 0).AddComponent<ParticleSystem>();
        monsty.ignoreColliderList = new[] { floor, vessel.gameObject };
        vessel.ignoreColliderList = new[] { floor, monsty.gameObject };
        // Replaces the eFixed that Prop set inside Character; the Vessel's is replaced the same
        // way below.
        monsty.initState = Animator.StateID.eSleep;
        monsty.opponent = vessel;
        monsty.target_FromStrawPosition = Target(targets, "FromStraw", -130, 0, -80);
        var monstyEvents = monsty.gameObject.AddComponent<MonstyEvents>();
        vessel.aiControlled = true;
        vessel.initState = Animator.StateID.eStart;
        vessel.opponent = monsty;
        vessel.target_VesselStart = Target(targets, "VesselStart", -190, 150, -92);
        vessel.target_VesselChestOpen = Target(targets, "VesselChestOpen", -60, 0, -62);
        vessel.target_VesselBookcase = Target(targets, "VesselBookcase", -200, 0, -55);
        vessel.target_VesselDoor = Target(targets, "VesselDoor", -30, 0, -70);
        vessel.target_VesselThroughDoor = Target(targets, "VesselThroughDoor", -5, 0, -70);
        vessel.target_VesselExit = Target(targets, "VesselExit", 25, 0, -70);
        var vesselEvents = vessel.gameObject.AddComponent<VesselEvents>();
        vesselEvents.fullheart = new Texture { name = "FullHeart" };
        vesselEvents.halfheart = new Texture { name = "HalfHeart" };
        vesselEvents.emptyheart = new Texture { name = "EmptyHeart" };

        // Prefabs: copied by Instantiate, never run themselves.
        var particles = Effect("Particles", "ps", 1, 0);
        // GetChild(0) is the "ps" object Effect made, its only child.
        particles.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
        var burning = Effect("Burning", "Flames", 3, 2);
        burning.transform.GetChild(0).gameObject.AddComponent<ParticleEmitter>();
        // One MeleeRound prefab serves both characters; only the Vessel gets a fireball, which is
        // sticky and, unlike the melee round, has hit particles.
        monsty.meleeRound = vessel.meleeRound = Round("MeleeRound", 0.3f, false, particles, null);
        vessel.fireballRound = Round("Fireball", 0.2f, true, particles, burning);
        var coin = Make("Coin", null, 0, 0, 0);
        coin.tag = "Coin";
        Box(coin, 0, 0, 6, 6, 2);
        // Body turns gravity off, so it is turned back on here: of all the bodies built in Build,
        // the coin is the only one that falls.
        Body(coin, 1).useGravity = true;
        var coinScript = coin.AddComponent<Coin>();
        coinScript.borderX = coinScript.borderZMin = coinScript.borderZMax = 5;
        coinScript.borderYMax = 60;
        Player.Prefab(coin);
        monstyEvents.coinPrefab = coin;
        var overlays = new[] { "VesselHitsStraw", "MonstyHuh", "VesselCurse1", "VesselCurse2", "Book", "VesselWins", "GameOver" };
        // Each name becomes an overlay prefab whose texture has that name, in the order the names
        // are listed.
        director.overlays = Array.ConvertAll(overlays, Overlay);

        director.vessel = vessel;
        director.monsty = monsty;
        director.chest = chestAnimator;
        director.key = keyAnimator;
        director.OTT = ott;
        director.hudCoinTexture = new Texture { name = "HudCoin" };
        director.hudKeyTexture = new Texture { name = "HudKey" };
        director.Time_BeforeVesselEntry = 40;
        director.Time_MonstyWakeAfterInitialCeilingDebris = 3;
        director.Time_DelayFromMonstyRunToPositionBeforeVesselEntry = 3;
        director.Time_MaxSleep = 10;

        // FakeSet is listed but RealSet is not, and neither are the camera, console, master,
        // targets or ceiling particles.
        rezzer.list = new[] { floor, straw, fakeSet, chest, bookcase, door.gameObject, hud.gameObject, characters };
        rezzer.fadeInNoise = Curve(0, 6, 2, 1, 0);
        rezzer.fadeInBlack = Curve(0, 6, 2, 1, 0);
        rezzer.consoleEaseOut = Curve(0, 1, 3, 0, -1);
        rezzer.consoleEaseIn = Curve(0, 1, 3, -1, 0);
        rezzer.fisheyeEase = Curve(0, 20, 2, 0.5f, 0);
        rezzer.fisheyeEaseOut = Curve(0, 20, 2, 0, 0.5f);
        rezzer.fadeOutBlack = Curve(0, 20, 2, 0, 1);
        rezzer.fadeOutNoise = Curve(0, 20, 2, 0, 1);
        rezzer.consoleText1 = new[] { "MONSTY-OS 0.6  (C) 1983 GAMEDESIGN06", "MEMORY CHECK ... 64K OK", "LOADING DUNGEON MODULE: THE STRAW ROOM", "REZZING OBJECTS:" };
        rezzer.consoleText2 = new[] { "OBJECTS REZZED.", "MONSTER: MONSTY, ASLEEP ON STRAW", "ADVENTURER: THE VESSEL, INBOUND", "LOOT: 1 COIN, 1 CHEST, 1 KEY", "EXIT: THE DOOR", "ADVENTURER AI ONLINE", "", "*AllowControl", "RUN" };
        rezzer.consoleText3 = new[] { "", "SESSION OVER.", "DE-REZZING OBJECTS:" };
        rezzer.consoleText4 = new[] { "ADVENTURER LOST.", "MONSTY WINS. THE STRAW IS SAFE.", "GAME OVER" };
        rezzer.consoleText5 = new[] { "ADVENTURER ESCAPED WITH THE LOOT.", "THE VESSEL WINS.", "INSERT COIN" };

        // Fills every public field of type AudioClip with a clip named after the field, 30 s long
        // when the name ends in Music and 2 s otherwise; an AudioClip[] field fails the type test,
        // so bookcaseMove is set on its own below.
        foreach (var field in typeof(GameAudio).GetFields())
            if (field.FieldType == typeof(AudioClip)) field.SetValue(audio, new AudioClip { name = field.Name, length = field.Name.EndsWith("Music") ? 30 : 2 });
        audio.bookcaseMove = new[] { new AudioClip { name = "bookcaseMove1", length = 1 }, new AudioClip { name = "bookcaseMove2", length = 1 } };
        audio.backgroundMusicFadeIn = Curve(0, 1, 2, 0, 1);
        audio.backgroundMusicFadeInTime = 5;
        audio.backgroundMusicFadeOut = Curve(0, 2, 2, 1, 0);
        audio.backgroundMusicFadeOutEnding = Curve(0, 5, 2, 1, 0);
        audio.backgroundToFightCrossFade = Curve(0, 2, 2, 0, 1);
        audio.backgroundFightFadeIn = Curve(0, 3, 2, 0, 1);
        audio.backgroundFightingFadeOutEnding = Curve(0, 5, 2, 1, 0);
    }

    /// <summary>
    /// The parent is set before localPosition because the parent setter keeps the world position;
    /// done the other way round, x, y, z would become world coordinates. As it stands they are
    /// relative to the parent: the key's (0, 20, 0) under the chest at (-60, 0, -45) puts it at
    /// (-60, 20, -45).
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x, float y, float z)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static Transform Target(GameObject targets, string name, float x, float y, float z) => Make(name, targets, x, y, z).transform;

    /// <summary>
    /// Each call adds another collider, so an object can hold several; x and y shift the box from
    /// the object's position, z is always 0, and width, height and depth are full sizes, not half
    /// extents.
    /// </summary>
    static BoxCollider Box(GameObject go, float x, float y, float width, float height, float depth)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(x, y, 0);
        box.size = new Vector3(width, height, depth);
        return box;
    }

    /// <summary>
    /// Gravity is turned off, although a new Rigidbody has it on. Physics.Step scales velocity by 1
    /// - drag * step each step, clamped to 0..1: drag 10 with a step of 0.1 or more stops the body
    /// in one step, while drag 0 leaves its speed as it is.
    /// </summary>
    static Rigidbody Body(GameObject go, float drag)
    {
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = drag;
        return body;
    }

    /// <summary>
    /// The five arguments go to NTSF in order, with its last three fixed at 0, 0 and false.
    /// </summary>
    static NTSF Curve(float min, float max, float k, float outmin, float outmax) => new NTSF(min, max, k, outmin, outmax, 0, 0, false);

    /// <summary>
    /// columns, rows, loop, offset and particle fields keep their defaults; with no end state
    /// given, eVoid is used, the same as Anim's own default.
    /// </summary>
    static Anim Sheet(string name, int frames, float rate, bool oneShot = false, Animator.StateID end = Animator.StateID.eVoid)
    {
        return new Anim { mat = new Material { name = name }, numFrames = frames, rate = rate, oneShot = oneShot, endSwitchState = end };
    }

    /// <summary>
    /// The animator drives the object it sits on, which also gets its own Renderer; animations keep
    /// the order given, so callers can index them.
    /// </summary>
    static Animator Prop(GameObject go, params Anim[] animations)
    {
        var animator = go.AddComponent<Animator>();
        animator.initState = Animator.StateID.eFixed;
        animator.forceAnim = Animator.AnimID.eVoid;
        animator.ignoreColliderList = new GameObject[0];
        animator.animObject = go;
        go.AddComponent<Renderer>();
        animator.animations = animations;
        return animator;
    }

    /// <summary>
    /// realMode picks between an animated crate with no body and a plain crate whose body has drag
    /// 2. Either way its two boxes are never tested against each other: Physics.Step skips pairs
    /// with equal bodies, both being the crate's or both none. With the body, the large box's
    /// messages go to the crate; without it, to LargeCollider itself.
    /// </summary>
    static void Crate(GameObject set, bool realMode)
    {
        var crate = Make("Crate", set, -100, 0, -130);
        Box(crate, 0, 10, 20, 22, 20);
        Box(Make("LargeCollider", crate, 0, 0, 0), 0, 15, 30, 30, 30);
        crate.AddComponent<CrateEvents>().realMode = realMode;
        // GetComponent returns the CrateEvents added just above, the object's only one.
        crate.GetComponent<CrateEvents>().slipperyMaterial = new PhysicMaterial { name = "Slippery" };
        if (realMode) Prop(crate, Sheet("Crate", 1, 0), Sheet("CrateBreak", 6, 0.2f, true));
        else Body(crate, 2);
    }

    // Monsty or the Vessel: a sprite on a box that moves on the floor.
    static Animator Character(GameObject characters, string name, float x, float y, float z, GameObject floor)
    {
        var go = Make(name, characters, x, y, z);
        // Centred 20 up with height 36, the box spans from 2 to 38 above the object.
        Box(go, 0, 20, 16, 36, 10);
        var body = Body(go, 3);
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        // Fourteen sheets named after the character, such as MonstyWalk; Walk and Run must stay
        // first, since the loop below takes entries 0 and 1.
        var animator = Prop(go,
            Sheet(name + "Walk", 8, 0), Sheet(name + "Run", 8, 0), Sheet(name + "Attack", 8, 0.25f, true, Animator.StateID.eNormal),
            Sheet(name + "Stop", 4, 0.2f), Sheet(name + "Sleep", 4, 0.05f), Sheet(name + "Wake", 6, 0.2f, true, Animator.StateID.eNormal),
            Sheet(name + "GoToSleep", 6, 0.2f, true, Animator.StateID.eSleep), Sheet(name + "Hit", 4, 0.2f, true), Sheet(name + "Die", 6, 0.15f, true),
            Sheet(name + "Cast", 6, 0.2f, true, Animator.StateID.eNormal), Sheet(name + "CastPrepare", 4, 0.25f), Sheet(name + "GetUp", 6, 0.2f, true, Animator.StateID.eNormal),
            Sheet(name + "Land", 4, 0.2f, true), Sheet(name + "Grab", 6, 0.2f, true, Animator.StateID.eGrabDone));
        foreach (var walk in new[] { animator.animations[0], animator.animations[1] })
        {
            walk.syncMotion = true;
            walk.feetSync = 0.005f;
            walk.speed = 30;
        }
        animator.clampHeight = true;
        animator.inputMovementScale = 5;
        animator.maxVelocity = 60;
        animator.meleeWeaponDelay = 0.3f;
        animator.monstyAttackRepeatTime = 0.2f;
        animator.stopCurve = Curve(0, 40, 2, 0, 1);
        Make("StopParticles", go, 0, 0, 0).AddComponent<ParticleSystem>();
        return animator;
    }

    /// <summary>
    /// Makes a prefab with an AutoDestruct and one child named by child, which the caller reaches
    /// with GetChild(0).
    /// </summary>
    static GameObject Effect(string name, string child, float time, float timeToStopEmission)
    {
        var go = new GameObject(name);
        var autoDestruct = go.AddComponent<AutoDestruct>();
        autoDestruct.time = time;
        autoDestruct.timeToStopEmission = timeToStopEmission;
        Make(child, go, 0, 0, 0);
        Player.Prefab(go);
        return go;
    }

    /// <summary>
    /// Drag 0 and no gravity mean Physics.Step leaves a round's velocity unchanged from step to
    /// step.
    /// </summary>
    static GameObject Round(string name, float damage, bool sticky, GameObject particles, GameObject hitParticles)
    {
        var go = new GameObject(name) { tag = "WeaponRound" };
        Box(go, 0, 0, 10, 10, 10);
        Body(go, 0);
        var round = go.AddComponent<WeaponRound>();
        round.damage = damage;
        round.sticky = sticky;
        round.particles = particles;
        round.hitParticles = hitParticles;
        Player.Prefab(go);
        return go;
    }

    /// <summary>
    /// An EaseMaster with a 2.5 s life, and a Panel child at the screen's centre with a startOffset
    /// one unit down, easing in and out over 0.5 s each.
    /// </summary>
    static GameObject Overlay(string name)
    {
        var go = new GameObject(name);
        var master = go.AddComponent<EaseMaster>();
        master.lifeTime = 2.5f;
        master.easeOutTime = 0.5f;
        var panel = Make("Panel", go, 0.5f, 0.5f, 0).AddComponent<Ease>();
        panel.startOffset = new Vector3(0, -1, 0);
        panel.easeInTime = panel.easeOutTime = 0.5f;
        panel.kIn = panel.kOut = 2;
        panel.masterObject = go;
        panel.gameObject.AddComponent<GUITexture>().texture = new Texture { name = name };
        Player.Prefab(go);
        return go;
    }
}
