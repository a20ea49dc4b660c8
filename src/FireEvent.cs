/*
 * Holds a private FireCombatEvent handler that ignores its event string.
 */
using UnityEngine;

public class FireEvent : MonoBehaviour {
	private void FireCombatEvent(string evt)
	{
	}
}
