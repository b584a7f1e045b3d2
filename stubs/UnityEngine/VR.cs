// Engine stand-in: the headset — a device loaded by name and enabled; while on, it turns the main camera to the head's pose.
namespace UnityEngine.VR
{
    public enum VRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3 }

    public static class VRSettings
    {
        static bool on;
        static string device = "";
        internal static Quaternion head = Quaternion.identity;

        public static bool enabled
        {
            get { return on; }
            set { on = value && device != "" && device != "None"; }
        }

        public static string[] supportedDevices { get { return new string[] { "None", "cardboard", "Oculus" }; } }
        public static string loadedDeviceName { get { return device; } }

        public static void LoadDeviceByName(string deviceName)
        {
            if (System.Array.IndexOf(supportedDevices, deviceName) < 0)
            {
                Debug.LogError("Unable to load VR device " + deviceName);
                return;
            }
            device = deviceName;
            if (deviceName == "None") on = false;
        }

        public static int eyeTextureWidth { get { return on ? Screen.width / 2 : 0; } }
        public static int eyeTextureHeight { get { return on ? Screen.height : 0; } }

        /// <summary>The head turns: while VR is on, the main camera follows it each frame.</summary>
        internal static void Look(Quaternion pose)
        {
            head = pose;
            Camera cam = Camera.main;
            if (cam != null) cam.transform.localRotation = pose;
        }

        internal static void Track()
        {
            Camera cam = Camera.main;
            if (on && cam != null) cam.transform.localRotation = head;
        }
    }

    public static class InputTracking
    {
        /// <summary>The head has no positional tracking, as on a phone viewer.</summary>
        public static Vector3 GetLocalPosition(VRNode node)
        {
            return Vector3.zero;
        }
    }
}
