/*
 * Runs the intro and ending sequences as chains of steps on a StateDriver. The intro fades in
 * noise and a black overlay, prints console text, activates the objects in list one by one, and
 * shows the chosen difficulty. It then slides the console away and hands control to the player;
 * pressing Q jumps straight to that end. The public StartEnd switches to the ending: it brings the
 * console back, deactivates the objects in reverse, and prints a winner-specific message. It then
 * quits after 20 seconds, while a second driver plays the fade-out alongside.
 */
using UnityEngine;

public class Rezzer : MonoBehaviour {

    /// <summary>
    /// While true, Update drives the fisheye from fisheyeEase and executes the intro chain.
    /// StartEnd and EndRes clear it.
    /// </summary>
    public bool startRunning = true;
    /// <summary>
    /// Set only by StartEnd. While true, both drivers execute every frame.
    /// </summary>
    public bool endRunning;

    public NTSF fadeInNoise;
    public NTSF fadeInBlack;
    
    public NTSF consoleEaseOut;
    public NTSF consoleEaseIn;

    public NTSF fisheyeEase;
    public NTSF fisheyeEaseOut;
    public NTSF fadeOutBlack;
    public NTSF fadeOutNoise;
    
    /// <summary>
    /// Lines printed by ConsoleText. The entries "*AllowControl" and "*StopControl" switch player
    /// control instead of being printed, and consoleText2 needs at least seven entries because
    /// CloseConsole overwrites index 6.
    /// </summary>
    public string[] consoleText1;
    public string[] consoleText2;
    public string[] consoleText3;
    public string[] consoleText4;
    public string[] consoleText5;
    
    /// <summary>
    /// Hidden at Start, activated in order by RezObjects or all at once by EndRes, and deactivated
    /// in reverse by DeRezObjects.
    /// </summary>
    public GameObject[] list;

    GameObject consoleTerminal;
    GameObject consoleGrey;
    /// <summary>
    /// The terminal's x position at Start, which ReturnConsole uses as its base so the console
    /// comes back relative to where it began.
    /// </summary>
    float consoleStartx;
    
    StateDriver driver;
    /// <summary>
    /// Runs only the ending's FadeOut, in parallel with the main chain. Otherwise it sits on the
    /// empty Wait step.
    /// </summary>
    StateDriver driver2;
    
    
	void Start ()
    {
        // The main chain begins at StartFadeIn, but Update executes it only while startRunning or
        // endRunning is set.
        driver = new StateDriver(new State.Ptr(StartFadeIn));
        driver2 = new StateDriver(new State.Ptr(Wait));

        consoleTerminal = GameObject.Find("Console/Terminal");
        consoleGrey = GameObject.Find("Console/Grey");
        
        consoleStartx = consoleTerminal.transform.position.x;
        
        // Null entries are skipped here.
        foreach (GameObject obj in list) {
            if (obj) obj.SetActive(false);
        }
	}
	
	void StartFadeIn ()
    {
        // With startRunning false the intro never starts, and the driver stays on this step.
        if (startRunning)
            driver.Sub(new FadeIn(this), new State.Ptr(StartConsole));
    }
    
    void StartConsole ()
    {
        GameAudio._.ConsoleStart();
        driver.Sub(new ConsoleText(this, consoleText1), new State.Ptr(ResObjects));
        GameAudio._.BackgroundMusicStart();
    }

    void ResObjects ()
    {
        driver.Sub(new RezObjects(this), new State.Ptr(CloseConsole));
    }

    void CloseConsole ()
    {
        // Replaces the seventh line so the printed text shows the current difficulty name.
        consoleText2[6] = "Player skill level option >>>" + Director.inst.DifficultyName() + "<<<";
        // The nested steps run in order: print consoleText2, slide the console off screen, hide
        // the Console object, turn off noise, then finish the intro through EndRes.
        driver.Sub(new ConsoleText(this, consoleText2), new State.Ptr(() => {
            driver.Sub(new RemoveConsole(this), new State.Ptr(() => {
                GameObject.Find("Console").SetActive(false);
                Camera.main.GetComponent<NoiseEffect>().enabled = false;
                
                EndRes();
            }));
        }));
    }

    /// <summary>
    /// Empty step, used as an idle target once a chain has nothing left to do.
    /// </summary>
    void Wait ()
    {
    }

    public void StartEnd ()
    {
        // Re-enables the camera effects and the console that EndRes turned off, and clears the
        // terminal to a single "*".
        Camera.main.GetComponent<Fisheye>().enabled = true;
        Camera.main.GetComponent<NoiseEffect>().enabled = true;
        consoleTerminal.transform.parent.gameObject.SetActive(true);
        // Setting startRunning false before Update runs again stops the intro branch, so only the
        // endRunning branch executes from now on.
        startRunning = false;
        endRunning = true;
        consoleTerminal.GetComponent<GUIText>().text = "*";

        driver2.Sub(new FadeOut(this), new State.Ptr(Wait));
        
        // Moves the main driver off any intro step it was on, while driver2 runs the fade-out at
        // the same time.
        driver.Jump(new State.Ptr(EndSequenceStart));
    }

    void EndSequenceStart ()
    {
        driver.Sub(new State.Ptr(RestoreConsole), new State.Ptr(Wait));
    }
    
    void RestoreConsole ()
    {
        // The background music fades only in the vessel-wins ending.
        if (Director.inst.vesselWins)
            GameAudio._.BackgroundMusicFadeOut();

        driver.Sub(new ReturnConsole(this), new State.Ptr(EndConsoleText1));
    }

    void EndConsoleText1 ()
    {
        driver.Sub(new ConsoleText(this, consoleText3), new State.Ptr(DeRez));
    }

    void DeRez ()
    {
        driver.Sub(new DeRezObjects(this), new State.Ptr(EndSequenceDone));
    }
    
    /// <summary>
    /// Picks the closing text by winner: consoleText5 when the vessel wins, consoleText4 otherwise.
    /// </summary>
    void EndSequenceDone ()
    {
        if (Director.inst.vesselWins) {
            driver.Sub(new ConsoleText(this, consoleText5), new State.Ptr(GameOverVesselWins));
        } else {
            driver.Sub(new ConsoleText(this, consoleText4), new State.Ptr(GameOverMonstyWins));
        }
    }
    
    void GameOverMonstyWins ()
    {
        // Waits 20 seconds after the final text, then asks the application to quit.
        driver.Sub(new State.Pause(20), new State.Ptr(() => {
            Application.Quit();
            Debug.LogError("END");
        }));
    }

    void GameOverVesselWins ()
    {
        GameAudio._.BackgroundFightingStartEnding();
        driver.Sub(new State.Pause(20), new State.Ptr(() => {
            Application.Quit();
            Debug.LogError("END");
        }));
    }

    /// <summary>
    /// Reached either at the normal end of the intro or through the Q skip. Clearing startRunning
    /// stops Update from running the intro chain or calling this again.
    /// </summary>
    void EndRes ()
    {
        foreach (GameObject obj in list) {
            obj.SetActive(true);
        }
        Camera.main.GetComponent<Fisheye>().enabled = false;
        Camera.main.GetComponent<NoiseEffect>().enabled = false;
        consoleTerminal.transform.parent.gameObject.SetActive(false);
        startRunning = false;
        Director.inst.EnableControl(true);
        GameAudio._.BackgroundMusicStart();
        GameAudio._.BackgroundFightingStart();
    }

	void Update ()
    {
        if (endRunning) {
            driver.Exec();
            driver2.Exec();
        }
    
        if (startRunning) {
            // Evaluated at absolute Time.time, not at time since a step began, so the fisheye
            // curve is measured from scene start.
            float eased = fisheyeEase.f(Time.time);
            var f = Camera.main.GetComponent<Fisheye>();
            f.strengthX = f.strengthY = eased;
            
            // A Q press skips the rest of the intro, but the driver still executes once this
            // frame.
            if (Director.inst.OnQ()) EndRes();

            driver.Exec();
        }
	}
    
    /// <summary>
    /// Intro step lasting 6 seconds: it drives the grain intensity and the alpha of the grey
    /// console texture in black from two easing curves measured from construction time.
    /// </summary>
    class FadeIn : State.Proc {
        Rezzer parent;
        NoiseEffect noise;
        GUITexture black;
        /// <summary>
        /// The cast selects the State constructor that takes a Ptr, passing null.
        /// </summary>
        State state = new State((State.Ptr)null);
        /// <summary>
        /// Field initializers run at construction, so elapsed time counts from when the step is
        /// created.
        /// </summary>
        float startTime = Time.time;
        
        public FadeIn (Rezzer p) {
            parent = p;
            noise = Camera.main.GetComponent<NoiseEffect>();
            black = parent.consoleGrey.GetComponent<GUITexture>();
        }
        
        public override State GetState ()
        {
            return state;
        }
        
        public override void Exec ()
        {
            // Grain minimum and maximum are set equal, so grain intensity follows the curve
            // exactly.
            noise.grainIntensityMax = noise.grainIntensityMin = parent.fadeInNoise.f(Time.time - startTime);
            black.color = new Color(0,0,0,parent.fadeInBlack.f(Time.time - startTime));

            if (Time.time - startTime > 6)
                state.Return();
        }
    }
    
    /// <summary>
    /// Ending step lasting 20 seconds: it eases fisheye strength, grain and black overlay from
    /// their own curves, all timed from construction.
    /// </summary>
    class FadeOut : State.Proc {
        Rezzer parent;
        NoiseEffect noise;
        GUITexture black;
        State state = new State((State.Ptr)null);
        float startTime = Time.time;
        
        public FadeOut (Rezzer p) {
            parent = p;
            noise = Camera.main.GetComponent<NoiseEffect>();
            black = parent.consoleGrey.GetComponent<GUITexture>();
        }
        
        public override State GetState ()
        {
            return state;
        }
        
        public override void Exec ()
        {
            float eased = parent.fisheyeEaseOut.f(Time.time - startTime);
            var f = Camera.main.GetComponent<Fisheye>();
            f.strengthX = f.strengthY = eased;

            noise.grainIntensityMax = noise.grainIntensityMin = parent.fadeOutNoise.f(Time.time - startTime);
            black.color = new Color(0,0,0,parent.fadeOutBlack.f(Time.time - startTime));


            if (Time.time - startTime > 20)
                state.Return();
        }
    }
    
    /// <summary>
    /// Step that prints a string array one entry at a time with random gaps and keeps the terminal
    /// to at most 15 lines.
    /// </summary>
    class ConsoleText : State.Proc {
    
        string[] text;
        
        Rezzer parent;
        GUIText guitext;
        int messageCount;
        State state = new State();

        public ConsoleText (Rezzer p, string[] _text)
        {
            parent = p;
            guitext = parent.consoleTerminal.GetComponent<GUIText>();
            text = _text;
            state = new State(new State.Ptr(PrintNextText));
            messageCount = 0;
        }

        public override State GetState ()
        {
            return state;
        }

        void PrintNextText ()
        {
            // Once every entry has been shown, the step returns to its caller. An empty array
            // returns at once.
            if (messageCount >= text.Length) {
                state.Return();
                return;
            }
            
            if (text[messageCount] == "*AllowControl") {
                guitext.text += "\n";
                Director.inst.EnableControl(true);
            } else if (text[messageCount] == "*StopControl") {
                guitext.text += "\n";
                Director.inst.EnableControl(false);
            } else {
                guitext.text += text[messageCount] + "\n";
            }
            
            // Every printed line ends in a newline, so the split has one trailing empty element
            // and Length - 1 is the line count. With 16 lines there are 17 elements, and joining
            // elements 1 to 16 drops the oldest line, leaving 15. Since one line is added per
            // call, dropping one is enough.
            var lines = guitext.text.Split("\n"[0]);
            if (lines.Length - 1 > 15) {
                guitext.text = string.Join("\n", lines, 1, lines.Length - 1);
            }
    
            messageCount++;
            // Schedules the next entry after a random 0.5 to 1.5 second pause.
            state.Sub(new State.Pause(Random.Range(0.5f, 1.5f)), new State.Ptr(PrintNextText));
        }

        public override void Exec ()
        {
            state.Exec();
        }
    }
    
    /// <summary>
    /// Step that activates the objects in list in order, printing each name with a sound and
    /// pausing 0.1 to 0.3 seconds between them.
    /// </summary>
    class RezObjects : State.Proc {

        Rezzer parent;
        GUIText guitext;
        State state = new State();
        int count;

        public RezObjects (Rezzer p)
        {
            parent = p;
            guitext = parent.consoleTerminal.GetComponent<GUIText>();
            state = new State(new State.Ptr(Rez));
        }

        public override State GetState ()
        {
            return state;
        }

        void Rez ()
        {
            // count is the next index to activate, and reaching the list length ends the step.
            if (count >= parent.list.Length) {
                state.Return();
                return;
            }
            
            var go = parent.list[count];
            go.SetActive(true);
            guitext.text += "    " + go.name + "\n";
            
            var lines = guitext.text.Split("\n"[0]);
            if (lines.Length - 1 > 15) {
                guitext.text = string.Join("\n", lines, 1, lines.Length - 1);
            }
            
            GameAudio._.RezBlip();

            count++;
            state.Sub(new State.Pause(Random.Range(0.1f, 0.3f)), new State.Ptr(Rez));
        }

        public override void Exec ()
        {
            state.Exec();
        }
    }
    
    
    /// <summary>
    /// Same timing and printing as RezObjects, but it deactivates the objects from last to first.
    /// </summary>
    class DeRezObjects : State.Proc {

        Rezzer parent;
        GUIText guitext;
        State state = new State();
        int count;

        public DeRezObjects (Rezzer p)
        {
            parent = p;
            guitext = parent.consoleTerminal.GetComponent<GUIText>();
            state = new State(new State.Ptr(Rez));
        }

        public override State GetState ()
        {
            return state;
        }

        void Rez ()
        {
            if (count >= parent.list.Length) {
                state.Return();
                return;
            }
            
            // count 0 selects the last element and count Length - 1 selects the first.
            var go = parent.list[parent.list.Length - count - 1];
            go.SetActive(false);
            guitext.text += "    " + go.name + "\n";
            
            var lines = guitext.text.Split("\n"[0]);
            if (lines.Length - 1 > 15) {
                guitext.text = string.Join("\n", lines, 1, lines.Length - 1);
            }
            
            GameAudio._.DeRezBlip();
            
            count++;
            state.Sub(new State.Pause(Random.Range(0.1f, 0.3f)), new State.Ptr(Rez));
        }

        public override void Exec ()
        {
            state.Exec();
        }
    }
    
    /// <summary>
    /// Step that slides the terminal horizontally from its current x by consoleEaseOut over one
    /// second.
    /// </summary>
    class RemoveConsole : State.Proc {

        float startx;
        Rezzer parent;
        GameObject console;
        State state = new State();
        float startTime = Time.time;
        
        public RemoveConsole (Rezzer p)
        {
            parent = p;
            console = parent.consoleTerminal;
            startx = console.transform.position.x;
            state = new State(new State.Ptr(Rez));
        }

        public override State GetState ()
        {
            return state;
        }

        void Rez ()
        {
            // Elapsed seconds over a one-second span, so 0.5 seconds gives 0.5. The step returns
            // on the first frame past 1.
            float normalTime = (Time.time - startTime) / 1;
            var pos = console.transform.position;
            pos.x = startx + parent.consoleEaseOut.f(normalTime);
            console.transform.position = pos;
            
            if (normalTime > 1) {
                state.Return();
            }
        }

        public override void Exec ()
        {
            state.Exec();
        }
    }
    
    /// <summary>
    /// Step that reactivates the terminal and slides it back over one second, measured from
    /// consoleStartx rather than its current position.
    /// </summary>
    class ReturnConsole : State.Proc {

        Rezzer parent;
        GameObject console;
        State state = new State();
        float startTime = Time.time;
        
        public ReturnConsole (Rezzer p)
        {
            parent = p;
            console = parent.consoleTerminal;
            parent.consoleTerminal.SetActive(true);
            state = new State(new State.Ptr(Rez));
        }

        public override State GetState ()
        {
            return state;
        }

        void Rez ()
        {
            Debug.Log(Time.time + " *");
            float normalTime = (Time.time - startTime) / 1;
            var pos = console.transform.position;
            // Offsets from the position recorded in Rezzer.Start, so an easing value of 0 puts the
            // console exactly where it began.
            pos.x = parent.consoleStartx + parent.consoleEaseIn.f(normalTime);
            console.transform.position = pos;
            
            if (normalTime > 1) {
                state.Return();
            }
        }

        public override void Exec ()
        {
            state.Exec();
        }
    }
}
