/*
 * A Proc that, once more than t seconds have passed since construction, returns through its inner
 * State to whatever Sub attached.
 */
using UnityEngine;

namespace States{
public class Pause : State.Proc {
    float start;
    float t;
    State state = new State((State.Ptr)null);
    public Pause(float _t) {
	t = _t;
	start = Time.time;
    }

    public override State GetState() {
	return state;
    }

    public override void Exec() {
	if ((Time.time - start) > t) {
	    state.Return();
	}
    }
}
}
