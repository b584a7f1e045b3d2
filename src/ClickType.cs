/// <summary>
/// Click modes TIME, NEAR, HOVERONYL and NONE, numbered 0 to 3.
/// </summary>
public enum ClickType
{
    TIME = 0,
    NEAR = 1,
    HOVERONYL = 2,
    NONE = 3,
}
