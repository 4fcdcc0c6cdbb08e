/*
 * Byte-sized authentication type codes; None takes the top byte value, 255.
 */
namespace ExitGames.Client.Photon.LoadBalancing {
    public enum CustomAuthenticationType : byte {
        Custom = 0,
        Steam = 1,
        Facebook = 2,
        None = byte.MaxValue,
    }
}
