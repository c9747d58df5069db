/*
 * A State flagged as a driver that acts as its own driver.
 */
using UnityEngine;

class StateDriver : State {

    public StateDriver() {
	isDriver = true;
	driver = this;
    }

    public StateDriver(Ptr p) : base(p) {
	isDriver = true;
	driver = this;
    }
}
