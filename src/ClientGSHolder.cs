/// <summary>
/// How the level reaches the game server: clientGS for a remote one (null when offline), server
/// for the one run in this process (offline, or the host).
/// </summary>
public class ClientGSHolder : SingletonMB<ClientGSHolder>
{
    public IClientGS clientGS;
    public ILevelManager server;

    protected override void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public ILevelManager GetServer()
    {
        return server;
    }
}
