// Replacement for the Google VR SDK bits: the intent data a link hands the app (a device stand-in), and the types its interfaces name.
public static class GvrIntent
{
    static string data;

    /// <summary>The system hands the app a link.</summary>
    internal static void Deliver(string link)
    {
        data = link;
    }

    public static string GetData()
    {
        return data;
    }

    /// <summary>A hash of the intent's link: the same link gives the same hash.</summary>
    public static int GetIntentHashCode()
    {
        int hash = 17;
        if (data != null) foreach (char c in data) hash = hash * 31 + c;
        return hash;
    }
}

public class KeyboardState { }

public class GvrKeyboard : UnityEngine.MonoBehaviour
{
    public delegate void KeyboardCallback(System.IntPtr closure, GvrKeyboardEvent evt);
}

namespace Gvr.Internal
{
    class ControllerState { }
}
