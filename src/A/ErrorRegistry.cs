/*
 * Keeps every registered exception in a list for later reading and logs each one as a Unity error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace A {
/// <summary>Logs caught exceptions and keeps them.</summary>
public class ErrorRegistry {
    private readonly List<Exception> myExceptions = new List<Exception>();

    public void registerException(Exception e, string message) {
        myExceptions.Add(e);
        // Without a message, only the exception text is logged.
        Debug.LogError(string.IsNullOrEmpty(message) ? e.ToString() : message + ": " + e);
    }

    public List<Exception> getExceptions() {
        return myExceptions;
    }
}
}
