using GarnoNo;
using UnityEngine;

/// <summary>
/// Holds the attribution SDK's instance, connected once at start.
/// </summary>
public class TenjinSDKManager : MonoSingleton<TenjinSDKManager>
{
    [SerializeField] private string apiKey;

    public BaseTenjin BaseTenjin { get; private set; }

    public override void Init()
    {
        KeepAcrossScenes();
        BaseTenjin = Tenjin.getInstance(apiKey);
        BaseTenjin.Connect();
    }
}
