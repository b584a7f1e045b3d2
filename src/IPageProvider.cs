using UnityEngine;

/// <summary>
/// Supplies pages by index for paged UI, along with their count, their spacing and their removal.
/// </summary>
public interface IPageProvider
{
    float GetSpacing();

    int GetNumberOfPages();

    RectTransform ProvidePage(int index);

    void RemovePage(int index, RectTransform page);
}
