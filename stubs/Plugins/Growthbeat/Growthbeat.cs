// Stand-in for the Growthbeat analytics SDK's core: writes its start and stop to the log.
using UnityEngine;

public class Growthbeat
{
    private static readonly Growthbeat instance = new Growthbeat();

    public static Growthbeat GetInstance()
    {
        return instance;
    }

    public string ApplicationId { get; private set; }

    public void Initialize(string applicationId, string credentialId)
    {
        ApplicationId = applicationId;
        UnityEngine.Debug.Log("[Growthbeat] initialize " + applicationId);
    }

    public void Start()
    {
        UnityEngine.Debug.Log("[Growthbeat] start " + ApplicationId);
    }

    public void Stop()
    {
        UnityEngine.Debug.Log("[Growthbeat] stop " + ApplicationId);
    }
}
