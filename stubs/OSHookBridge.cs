// Stand-in for the bridge to the phone's OS side and its ad banner. Neither exists here: no banner
// is ever shown, so it is open only where a test's own call opens it.
using UnityEngine;

public static class OSHookBridge
{
    static bool bannerIsOpen;

    public static void OpenBanner(bool open) => bannerIsOpen = open;

    public static bool GetBannerIsOpen() => bannerIsOpen;

    public static void Quit() => Application.Quit();
}
