/*
 * Adds nothing to the web view base class, so all of its behaviour comes from there.
 */
namespace UiScene
{
    public class InformationView : UiSceneViewWebViewBase
    {
    }
}
