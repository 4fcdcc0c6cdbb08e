using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no behaviour; it can only be attached as a marker.
/// </summary>
public class Test : MonoBehaviour {

} // class Test
