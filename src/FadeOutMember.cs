using UnityEngine;

/// <summary>
/// Marks a child that vrView does not record among its active children.
/// </summary>
public class FadeOutMember : MonoBehaviour {
}
