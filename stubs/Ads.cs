// Stand-in for the AdMob and IAS ad managers and the Android haptic plugin: they print what they were asked.
using System;
using UnityEngine;

public class AdMob_Manager : MonoBehaviour
{
    public static AdMob_Manager Instance;
    public bool IntIsReady => false;
    public bool IntIsLoading => false;
    public bool IntWantedVisible;

    void Awake() { Instance = (Instance == null) ? this : Instance; }

    public void LoadInterstitial(bool isInterstitialVisible, bool isBanner)
    {
        Console.WriteLine($"[AdMob] LoadInterstitial({isInterstitialVisible}, {isBanner})");
        IntWantedVisible = isInterstitialVisible;
    }

    public void CancelInterstitial()
    {
        Console.WriteLine("[AdMob] CancelInterstitial");
        IntWantedVisible = false;
    }

    public void HideBanner(bool hide) => Console.WriteLine($"[AdMob] HideBanner({hide})");
}

public class IAS_Manager : MonoBehaviour
{
    public static IAS_Manager Instance;

    void Awake() { Instance = (Instance == null) ? this : Instance; }

    public void ResetMainBanners() => Console.WriteLine("[IAS] ResetMainBanners");
    public void ResetBackscreenBanners() => Console.WriteLine("[IAS] ResetBackscreenBanners");
}

public static class JarLoader
{
    public static void DoHapticFeedback(int type) => Console.WriteLine($"[Haptic] DoHapticFeedback({type})");
}
