/*
 * Slides this object's y position in from a fixed 84-pixel offset, converting pixels to a
 * screen-height fraction each frame. On and Off pick which easing to play and restart its clock,
 * and Update applies it for two seconds before going idle.
 */
using UnityEngine;

public class Hud : MonoBehaviour {
    
    public NTSF easeOn;
    public NTSF easeOff;

    float pixelsUp = 84;
    
    float start;
    bool on;
    bool run;
    float starty;

    public void On() {
        run = true;
        on = true;
        start = Time.time;
    }

    public void Off() {
        run = true;
        on = false;
        start = Time.time;
    }

    void Start () {
        var pos = transform.position;
        starty = pos.y;
        // Starts at the full offset. For example, with Screen.height 840, y = 84 / 840 = 0.1.
        pos.y = (pixelsUp / Screen.height);
        transform.position = pos;
    }
    
    void Update () {
        if (run) {
            if (on) {
                var pos = transform.position;
                // The easing value scales the 84-pixel offset, so an output of 0 puts y at 0 and
                // an output of 1 gives the full offset.
                pos.y = easeOn.f(Time.time - start) * pixelsUp / Screen.height;
                transform.position = pos;
            }
            else {
                var pos = transform.position;
                pos.y = easeOff.f(Time.time - start) * pixelsUp / Screen.height;
                transform.position = pos;
            }
            
            // The animation stops after 2 seconds however long the easing curve runs, and y keeps
            // its last value.
            if (Time.time - start > 2) {
                run = false;
            }
        }
        
        
    }
}
