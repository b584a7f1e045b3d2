/// <summary>
/// Controller connection states, with Error as -1 and Disconnected through Connected as 0 to 3.
/// </summary>
public enum GvrConnectionState
{
    Error = -1,
    Disconnected = 0,
    Scanning = 1,
    Connecting = 2,
    Connected = 3,
}
