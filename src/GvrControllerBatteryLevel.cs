/// <summary>
/// Battery levels from CriticalLow to Full as 1 to 5, with Unknown as 0 and Error as -1.
/// </summary>
public enum GvrControllerBatteryLevel
{
    Error = -1,
    Unknown = 0,
    CriticalLow = 1,
    Low = 2,
    Medium = 3,
    AlmostFull = 4,
    Full = 5,
}
