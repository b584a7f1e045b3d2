/*
 * Declares a Unity component class that has no members of its own.
 */
using UnityEngine;

public class PlayMyVideoLink : MonoBehaviour {
}
