/*
 * Static callbacks for retry, next level and begin-action completion.
 */
using System;
using UnityEngine;

public class UIResponse
{
    public static Action Retry;
    public static Action NextLevel;
    public static Action BeginActionComplete;
}
