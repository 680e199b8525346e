// Plain stand-in for the Appoxee push SDK's Unity bridge (AppoxeePlugin, IAppoxeeCallable<T>): records
// what the game tells it (public fields a test can read) and logs it; no push service is behind it.
// GetLastPush answers LastPush, the payload of the push that opened the app: none unless the player or a
// test sets one.
using UnityEngine;

/// <summary>The game object's answers to the bridge; the stand-in answers a device alias with OnSetAlias.</summary>
public interface IAppoxeeCallable<T>
{
    void OnSetAlias(T message);
}

public class AppoxeePlugin
{
    /// <summary>Push payload (JSON) that GetLastPush answers; null for none.</summary>
    public static string LastPush;

    /// <summary>The bridge made last, for a test to read.</summary>
    public static AppoxeePlugin Current;

    public string GcmKey;
    public string AppKey;
    public string DeviceAlias;
    public int Activations;
    public int Deactivations;

    private readonly IAppoxeeCallable<string> _callbacks;

    private AppoxeePlugin(IAppoxeeCallable<string> callbacks, string gcmKey, string appKey)
    {
        this._callbacks = callbacks;
        this.GcmKey = gcmKey;
        this.AppKey = appKey;
    }

    public static AppoxeePlugin CreateAppoxeeUnityBridge(IAppoxeeCallable<string> callbacks, string gcmKey, string appKey)
    {
        Current = new AppoxeePlugin(callbacks, gcmKey, appKey);
        Debug.Log("[Appoxee stand-in] bridge created for app key " + appKey);
        return Current;
    }

    public void ReportActivation()
    {
        this.Activations++;
        Debug.Log("[Appoxee stand-in] activation");
    }

    public void ReportDeactivation()
    {
        this.Deactivations++;
        Debug.Log("[Appoxee stand-in] deactivation");
    }

    public void SetDeviceAlias(string alias)
    {
        this.DeviceAlias = alias;
        Debug.Log("[Appoxee stand-in] device alias " + alias);
        this._callbacks.OnSetAlias(alias);
    }

    public string GetLastPush()
    {
        Debug.Log("[Appoxee stand-in] last push: " + (LastPush ?? "none"));
        return LastPush;
    }
}
