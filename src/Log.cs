/*
 * Static wrappers: d logs a normal message and e logs an error.
 */
using UnityEngine;

public class Log
{
    static public void d(string msg)
    {
        Debug.Log(msg);
    }

    static public void e(string msg)
    {
        Debug.LogError(msg);
    }
}
