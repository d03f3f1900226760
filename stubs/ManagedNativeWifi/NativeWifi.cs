// Stand-in for ManagedNativeWifi (the Windows Native Wifi API, a host service): only the members
// SelleLin calls. This machine has no wireless adapter, so it reports no network.
namespace ManagedNativeWifi;

public class NetworkIdentifier
{
    readonly string text;
    public NetworkIdentifier(string text) => this.text = text;
    public override string ToString() => text;
}

public class InterfaceInfo
{
    public Guid Id { get; set; }
}

public class BssNetworkPack
{
    public NetworkIdentifier Ssid { get; set; } = new("");
    public NetworkIdentifier Bssid { get; set; } = new("");
    public int Rssi { get; set; }
    public int Channel { get; set; }
    public InterfaceInfo InterfaceInfo { get; set; } = new();
}

public static class NativeWifi
{
    public static IEnumerable<NetworkIdentifier> EnumerateConnectedNetworkSsids() => [];

    public static IEnumerable<BssNetworkPack> EnumerateBssNetworks() => [];
}
