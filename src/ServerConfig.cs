/// <summary>
/// Static server connection settings: host name, IP, port and connection type.
/// </summary>
public static class ServerConfig
{

    public const string domainName = "address.drumclass.example";

    public static string ip = "203.0.113.25";
    public static int port = 9999;
    public static ConnectType connectType;

}
