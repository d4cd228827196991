/// <summary>
/// A server list entry with its host, name and age, plus the congestion levels that
/// serverCongestion is compared against by name.
/// </summary>
public class ServerInformation
{
    public int num;
    public string host;
    public string name;
    public bool disableChar;
    public int userCount;
    public long createDtm;
    public string serverCongestion;

    public enum ServerStatus
    {
        CROWED,
        NORMAL,
        SPARSE,
    }
}
