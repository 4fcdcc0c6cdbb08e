/*
 * Declares no members of its own, so every behaviour comes from UiSceneViewWebViewBase.
 */
using UnityEngine;
using WebApi;
using UI;

namespace UiScene
{
    public class EtcMenuPolicyView : UiSceneViewWebViewBase
    {
    }
}
