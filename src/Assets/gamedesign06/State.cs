/*
 * Runs a state machine in which a driver State holds the live delegate, an optional Proc that runs
 * instead of it, a return state and a return value. Other States point at that driver, and the Sub
 * overloads load a sub-state into the driver while recording where Return should resume. Return
 * copies the saved state's delegate, Proc and its own return link into the driver, or clears all
 * three when nothing is saved. Exec then runs the Proc if one is set, otherwise the delegate.
 */
using UnityEngine;

// A hierarchical state system with a "return" mechanism.
public class State {

    public delegate void Ptr();

    /// <summary>
    /// Waits more than the given seconds from construction, then returns through its inner State,
    /// so whatever return state Sub attached to it takes over.
    /// </summary>
    public class Pause : Proc {
	float start = Time.time;
	float time;
	State state = new State((Ptr)null);
	public Pause(float t) { time = t; }
	public override State GetState() {
	    return state;
	}
	public override void Exec() {
	    if ((Time.time - start) > time) {
		state.Return();
	    }
	}
    }

    public abstract class Proc {
	public abstract void Exec();
	public abstract State GetState();
    }

    private static int count;

    object retvalue;
    public State ret;
    public Ptr ptr;
    /// <summary>
    /// The parameterless constructor makes a state its own driver; the delegate constructor leaves
    /// this null until a Sub call assigns it.
    /// </summary>
    public State driver;
    public Proc stateClass;
    public bool isDriver;
    private int id;
    public State (Ptr p) {
	ptr = p;
	id = count++;
    }

    public State() {
	driver = this;
	id = count++;
    }

    // Jump to the specified state, clearing the "return" state.
    public void Jump(Ptr p) {
	// Called on a non-driver state, the driver also takes this state's Proc; called on the driver,
	// any Proc is dropped.
	if (driver == this) {
	    driver.stateClass = null;
	    driver.ret = ret = null;
	    driver.ptr = ptr = p;
	} else {
	    driver.stateClass = stateClass;
	    driver.ret = ret = null;
	    driver.ptr = ptr = p;
	}
    }

    public void ClearReturnValue() { retvalue = null; }

    // Jump to the specified state and be ready to return.
    public void Sub(State s) {
	driver.retvalue = null;
	s.driver = driver;
	driver.ret = null;
	driver.ptr = s.ptr;
    }

    public void Sub(State s, State a) {
	driver.retvalue = null;
	s.driver = driver;
	a.driver = driver;
	s.ret = a;
	driver.ret = a;
	driver.ptr = s.ptr;
	driver.stateClass = s.stateClass;
    }

    public void Sub(State s, Ptr pa) {
	driver.retvalue = null;
	State a = new State();
	s.driver = driver;
	a.driver = driver;
	a.ptr = pa;
	s.ret = a;
	driver.ret = a;
	driver.ptr = s.ptr;
	driver.stateClass = s.stateClass;
    }

    public void Sub(Proc sc) {
	driver.retvalue = null;
	State s = sc.GetState();
	s.driver = driver;
	s.ret = null;
	driver.ret = s.ret;
	driver.ptr = s.ptr;
	driver.stateClass = sc;
    }

    /// <summary>
    /// Both the sub-state and the return state inherit this state's Proc, which Exec runs in
    /// preference to a delegate.
    /// </summary>
    public void Sub(Ptr ps, Ptr pa) {
	driver.retvalue = null;
	State a = new State();
	a.driver = driver;
	a.ptr = pa;
	a.stateClass = stateClass;
	driver.ptr = ps;
	driver.ret = a;
	driver.stateClass = stateClass;
    }

    public void Sub(Proc prs, Ptr pa) {
	driver.retvalue = null;
	State a = new State();
	State s = prs.GetState();
	a.driver = driver;
	s.driver = driver;
	a.ptr = pa;
	a.stateClass = stateClass;
	s.ret = a;
	driver.ret = a;
	driver.ptr = prs.GetState().ptr;
	driver.stateClass = prs;
    }

    public void Sub(Proc prs, State a) {
	driver.retvalue = null;
	State s = prs.GetState();
	a.driver = driver;
	s.driver = driver;
	s.ret = a;
	driver.ret = a;
	driver.ptr = prs.GetState().ptr;
	driver.stateClass = prs;
    }

    // Return to the previous state.
    public void Return(object r) {
	driver.retvalue = r;
	if (ret != null) {
	    driver.ptr = ret.ptr;
	    driver.stateClass = ret.stateClass;
	    driver.ret = ret.ret;
	} else {
	    driver.ptr = null;
	    driver.stateClass = null;
	    driver.ret = null;
	}
    }

    public void Return() {
	driver.retvalue = null;
	if (ret != null) {
	    driver.ptr = ret.ptr;
	    driver.stateClass = ret.stateClass;
	    driver.ret = ret.ret;
	} else {
	    driver.ptr = null;
	    driver.stateClass = null;
	    driver.ret = null;
	}
    }

    public object GetReturnValue() {
	if (driver != null) {
	    return driver.retvalue;
	} else {
	    return null;
	}
    }

    public void CallState() {
	if (driver.ptr != null) {
	    driver.ptr();
	}
    }

    public void Exec() {
	if (stateClass != null) {
	    stateClass.Exec();
	} else {
	    CallState();
	}
    }

    public enum Status {
	Unchanged,
	 Undetermined,
	 False,
	 True
    };
}
