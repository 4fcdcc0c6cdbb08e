/*
 * Holds a configurable file name in a component whose Start does nothing.
 */
using UnityEngine;


public class ProfilerDataLoader : MonoBehaviour {

    public string fileName = "profilerLog";

    void Start() { }
}
