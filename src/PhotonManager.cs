/*
 * Keeps one PhotonClient for the app and calls its Service roughly every 0.1 seconds of real time
 * from Update. It can also start a background thread that sends the peer's outgoing commands every
 * 100 ms. The threadClient field controls that thread: non-null means it should run, and setting
 * it to null under threadClientLock makes the loop exit on its next pass. Pause, logout and quit
 * all clear it, and quit also disconnects and stops the peer's own thread.
 */
using System.Threading;
using UnityEngine;


public class PhotonManager : EngineSingleton<PhotonManager>
{
    private const float ServiceTimeSpan = 0.1f;
    private Thread thread;
    private object threadClientLock = new object();
    private ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient threadClient;
    private float lastServiceTime;

    public PhotonClient Client { get; private set; }


    void Awake()
    {
        CustomTypes.Register();

        this.Client = new PhotonClient();
        // Backdating by two spans makes the first Update's gap at least ServiceTimeSpan, so
        // Service runs on the very first frame.
        this.lastServiceTime = Time.realtimeSinceStartup - ServiceTimeSpan * 2;
    }


    void Update()
    {
        float gap = Time.realtimeSinceStartup - this.lastServiceTime;
        if (gap >= ServiceTimeSpan)
        {
            if (this.Client != null)
            {
                this.Client.Service();
            }

            // The timestamp is taken after Service returns, so the 0.1 s interval counts from the
            // end of the previous call.
            this.lastServiceTime = Time.realtimeSinceStartup;
        }
    }


    void OnApplicationPause(bool pause)
    {
        if (pause && this.threadClient != null)
        {
            lock (this.threadClientLock)
            {
                this.threadClient = null;
            }
        }
    }


    /// <summary>
    /// With start true this does nothing if a thread client is already set; otherwise it captures
    /// Client and starts a new background thread. With start false it only clears threadClient,
    /// which the running loop sees and stops on.
    /// </summary>
    public void SendAcks(bool start = true)
    {
        if (start)
        {
            lock (this.threadClientLock)
            {
                if (this.threadClient != null)
                {
                    return;
                }

                this.threadClient = this.Client;
            }

            this.thread = new Thread(this.SendAcksProcess);
            this.thread.IsBackground = true;
            this.thread.Start();
        }
        else if (this.threadClient != null)
        {
            lock (this.threadClientLock)
            {
                this.threadClient = null;
            }
        }
    }


    void SendAcksProcess()
    {
        // This unlocked check only ends the loop early; the locked recheck below decides. A client
        // that is set but disconnected keeps the loop sleeping without sending.
        while (this.threadClient != null)
        {
            lock (this.threadClientLock)
            {
                if (this.threadClient != null && this.threadClient.IsConnected)
                {
                    this.threadClient.loadBalancingPeer.SendOutgoingCommands();
                }
                else if (this.threadClient == null)
                {
                    break;
                }
            }

            // The sleep is 0.1 × 1000 = 100 ms and happens outside the lock, so SendAcks(false)
            // and OnApplicationPause can take the lock meanwhile.
            Thread.Sleep((int)(ServiceTimeSpan * 1000));
        }
    }


    void OnApplicationQuit()
    {
        if (this.Client != null)
        {
            this.Client.Disconnect();
        }

        this.SendAcks(false);

        if (this.Client != null)
        {
            this.Client.loadBalancingPeer.StopThread();
        }
    }


    public void OnLogout()
    {
        if (this.Client != null)
        {
            this.Client.Disconnect();
        }

        this.SendAcks(false);
    }
}
