// TEMPORARY: minimal Screen and Ray so the media stand-ins compile alone until the other helper's land.
namespace UnityEngine
{
    public static class Screen { public static int width { get { return 1280; } } public static int height { get { return 720; } } }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }
}
