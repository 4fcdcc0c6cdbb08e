// Stand-in for the Photon plug-in's CustomTypes: registers the engine's vector types with the protocol,
// so they can travel in properties and events.
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class CustomTypes
{
    internal static void Register()
    {
        Protocol.TryRegisterType(typeof(Vector2), (byte)'W',
            o => { var v = (Vector2)o; return new JsonArray(v.x, v.y); },
            n => new Vector2((float)n[0], (float)n[1]));
        Protocol.TryRegisterType(typeof(Vector3), (byte)'V',
            o => { var v = (Vector3)o; return new JsonArray(v.x, v.y, v.z); },
            n => new Vector3((float)n[0], (float)n[1], (float)n[2]));
        Protocol.TryRegisterType(typeof(Quaternion), (byte)'Q',
            o => { var q = (Quaternion)o; return new JsonArray(q.w, q.x, q.y, q.z); },
            n => new Quaternion((float)n[1], (float)n[2], (float)n[3], (float)n[0]));
    }
}
