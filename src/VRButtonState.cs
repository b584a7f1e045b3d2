public enum VRButtonState
{
    /// <summary>
    /// Stored as integers; add new states without renumbering existing ones.
    /// </summary>
    NONE = 0,
    HOVER = 1,
    HOOVER = 2,
    FOCUS = 3,
    CLICK = 4,
    LOOKAT = 5,
}
