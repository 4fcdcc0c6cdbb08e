/*
 * Declares an EngineBehaviour subclass that adds no members or behaviour of its own.
 */
using UnityEngine;

public class RootDeactivater : EngineBehaviour
{
}
