/*
 * Transition contract that animates a transform in or out, calling one callback on completion and
 * another on interruption.
 */
using System;
using UnityEngine;

public interface IUITransition
{
    void TransitionIn(Transform toTransition, Action completeCallback, Action interruptCallback);

    void TransitionOut(Transform toTransition, Action completeCallback, Action interruptCallback);
}
