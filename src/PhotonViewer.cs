/*
 * Debug overlay that records changes of the Photon client's ClientState in a 32-slot ring buffer.
 * When Shows is true, it writes app, region, lobby, traffic statistics and that state history into
 * a UI Text. Each Update records state first and then renders. Both steps are skipped while a
 * client exists but is disconnected. Traffic statistics on the peer follow Shows: enabled while
 * shown, disabled and reset when hidden.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using UnityEngine.UI;


public class PhotonViewer : EngineBehaviour
{
    public Canvas Canvas;
    public Text Text;

    public bool Shows
    {
        get
        {
            return this.shows;
        }

        set
        {
            this.shows = value;

            if (this.Canvas != null)
            {
                this.Canvas.enabled = this.shows;
            }
        }
    }

    const int HistorySize = 32;
    int stateCount;
    /// <summary>
    /// stateCount is the total number of entries ever recorded and is never reduced. The slot for
    /// entry n is n % 32, so after 32 entries the oldest ones are overwritten.
    /// </summary>
    ClientState[] stateHistory = new ClientState[HistorySize];
    bool shows;


    void Start()
    {
    }


    void Update()
    {
        // A null client does not return here; the two calls below check for null themselves.
        if (PhotonManager.Instance.Client != null && !PhotonManager.Instance.Client.IsConnected)
        {
            return;
        }

        this.UpdatePhotonState();

        if (this.Shows)
        {
            this.UpdateText();
        }
    }


    void UpdatePhotonState()
    {
        PhotonClient client = PhotonManager.Instance.Client;

        if (client != null)
        {
            ClientState state = client.State;

            // The first sample is always stored. After that, a state is stored only if it differs
            // from the newest entry at (stateCount − 1) % 32; for example, with stateCount 33 that
            // is slot 0.
            bool changed = this.stateCount == 0;

            if (this.stateCount > 0)
            {
                int i = (this.stateCount - 1) % this.stateHistory.Length;
                ClientState lastState = this.stateHistory[i];
                changed = state != lastState;
            }

            if (changed)
            {
                this.stateHistory[this.stateCount++ % this.stateHistory.Length] = state;
            }

            LoadBalancingPeer peer = client.loadBalancingPeer;

            // The peer's flag is written only when it disagrees with Shows, so the reset on hiding
            // runs once per hide.
            if (peer.TrafficStatsEnabled != this.Shows)
            {
                peer.TrafficStatsEnabled = this.Shows;

                if (!this.Shows)
                {
                    peer.TrafficStatsReset();
                }
            }
        }
    }


    void UpdateText()
    {
        if (this.Text == null)
        {
            return;
        }

        PhotonClient client = PhotonManager.Instance.Client;

        if (client == null)
        {
            return;
        }

        LoadBalancingPeer peer = client.loadBalancingPeer;
        // The flag is forced on here as well, so the figures below are gathered whenever the text
        // is rendered.
        peer.TrafficStatsEnabled = true;
        TrafficStatsGameLevel stats = peer.TrafficStatsGameLevel;
        TrafficStats incoming = peer.TrafficStatsIncoming;
        TrafficStats outgoing = peer.TrafficStatsOutgoing;
        string appId = client != null ? client.AppId : "---";
        string appVersion = client != null ? client.AppVersion : "---";
        string region = client != null ? client.CloudRegion : "---";
        string lobbyName = client != null && client.CurrentLobby != null ? client.CurrentLobby.Name : "---";
        string lobbyType = client != null && client.CurrentLobby != null ? client.CurrentLobby.Type.ToString() : "---";
        string s = "=== Photon View ==="
                   + "\nAppId: " + appId
                   + "\nAppVersion: " + appVersion
                   + "\nRegion: " + region
                   + "\nLobbyName: " + lobbyName
                   + "\nLobbyType: " + lobbyType
                   + "\nStatsGameLevel:\n" + stats.ToString()
                   + "\nEventCount: " + stats.EventCount
                   + "\nOperationCount: " + stats.OperationCount
                   + "\nResultCount: " + stats.ResultCount
                   + "\n\nStatsIncoming:\n" + incoming.ToString()
                   + "\n\nStatsOutgoing:\n" + outgoing.ToString()
                   + "\n\nState:" + "\n";

        // History is listed newest first. The first loop walks slots last−1 down to 0. Once
        // wrapped, the second walks slots 31 down to stateCount % 32. For example, stateCount 35
        // gives slots 2, 1, 0, then 31 through 3.
        int first = 0;
        int last = this.stateCount % this.stateHistory.Length;

        for (int i = last - 1; i >= first; i--)
        {
            s += this.stateHistory[i].ToString() + "\n";
        }

        if (this.stateCount > this.stateHistory.Length)
        {
            first = this.stateCount % this.stateHistory.Length;
            last = this.stateHistory.Length;

            for (int i = last - 1; i >= first; i--)
            {
                s += this.stateHistory[i].ToString() + "\n";
            }
        }

        this.Text.text = s;
    }
}
