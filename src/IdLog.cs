/*
 * Formats the message with string.Format and writes it to Unity's log.
 */
using UnityEngine;

public static class IdLog
{
    public static void trace(string format, params object[] args)
    {
        Debug.Log(string.Format(format, args));
    }
}
