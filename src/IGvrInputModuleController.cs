/*
 * What an input module needs from its host: the event system, the raycast cache, activation
 * checks, shared-root lookup and the first raycast hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public interface IGvrInputModuleController
{
    EventSystem eventSystem { get; }

    List<RaycastResult> RaycastResultCache { get; }

    bool ShouldActivate();

    void Deactivate();

    GameObject FindCommonRoot(GameObject g1, GameObject g2);

    BaseEventData GetBaseEventData();

    RaycastResult FindFirstRaycast(List<RaycastResult> candidates);
}
