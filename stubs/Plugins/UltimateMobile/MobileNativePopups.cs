// Stand-in for the mobile plug-in's native pop-ups (MobileNativeMessage, MobileNativeRateUs, MobileNativeDialog) and
// UM_ShareUtility: each prints what the device would show. A dialog waits until the host answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult
{
    YES,
    NO
}

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message) => Debug.Log("[Message] " + title + ": " + message);
}

public class MobileNativeRateUs
{
    private readonly string _title, _message;
    private string _appleId, _androidUrl;

    public MobileNativeRateUs(string title, string message)
    {
        _title = title;
        _message = message;
    }

    public void SetAppleId(string appleId) => _appleId = appleId;

    public void SetAndroidAppUrl(string url) => _androidUrl = url;

    public void Start() => Debug.Log("[RateUs] " + _title + ": " + _message + " (" + _androidUrl + ", Apple id " + _appleId + ")");
}

public class MobileNativeDialog
{
    private static readonly List<MobileNativeDialog> Open = new List<MobileNativeDialog>();
    private readonly string _title;

    public event Action<MNDialogResult> OnComplete = delegate { };

    public MobileNativeDialog(string title, string message)
    {
        _title = title;
        Open.Add(this);
        Debug.Log("[Dialog] " + title + ": " + message + " (yes/no)");
    }

    /// <summary>Stand-in only, for the host: answers the newest open dialog; false when none is open.</summary>
    public static bool AnswerNewest(MNDialogResult result)
    {
        if (Open.Count == 0) return false;
        var dialog = Open[Open.Count - 1];
        Open.RemoveAt(Open.Count - 1);
        Debug.Log("[Dialog] " + dialog._title + ": " + result);
        dialog.OnComplete(result);
        return true;
    }
}

public static class UM_ShareUtility
{
    public static void TwitterShare(string status, Texture2D texture) =>
        Debug.Log("[Twitter] " + status + " (picture " + texture.width + "x" + texture.height + ")");
}
