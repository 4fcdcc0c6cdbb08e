// Stand-in for the Link SDK's scene object (sign-in and billing library): the object the library's
// requests run on, so that their answers come back on the frame loop as the game's code expects.
using System.Collections;
using UnityEngine;

public class LinkSystemObject : MonoBehaviour
{
    private static LinkSystemObject instance;

    /// <summary>The library's object, made on first use and kept across scene loads.</summary>
    public static LinkSystemObject Instance()
    {
        if (instance == null)
        {
            instance = new GameObject("LinkSystemObject").AddComponent<LinkSystemObject>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    internal static void Run(IEnumerator routine)
    {
        Instance().StartCoroutine(routine);
    }
}
