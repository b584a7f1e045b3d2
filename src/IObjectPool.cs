using System;

/// <summary>
/// Disposable pool contract with an allocation count, empty and full checks, clearing and bulk
/// allocation.
/// </summary>
public interface IObjectPool : IDisposable
{
    int NumAllocatedObjects { get; }

    bool IsPoolEmpty { get; }

    bool IsPoolFull { get; }

    void Clear();

    void Allocate(int amount);
}
