// Stand-in for Stan's Assets Android Native plug-in: native dialogs, messages and the status bar. They print;
// a dialog is answered with its first button.
using UnityEngine;

/// <summary>
/// Dialogs, messages and the status bar only write their text to the log; nothing appears on
/// screen, and no code raises ActionComplete.
/// </summary>
public enum AndroidDialogResult
{
	YES = 0,
}

public class AN_PoupsProxy
{
	AN_PoupsProxy() { }

	public static void showMessage(string title, string message)
	{
		Debug.Log("[Popup] " + title + ": " + message);
	}
}

public class AndroidDialog
{
	AndroidDialog() { }

	public event System.Action<AndroidDialogResult> ActionComplete = delegate { };

	public static AndroidDialog Create(string title, string message)
	{
		return Create(title, message, "Yes", "No");
	}

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("[Dialog] " + title + ": " + message + " [" + yes + "] [" + no + "] -> " + yes + " (" + AndroidDialogResult.YES + ")");
		return new AndroidDialog();
	}
}

public class AndroidMessage
{
	AndroidMessage() { }

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("[Message] " + title + ": " + message + " [Ok]");
		return new AndroidMessage();
	}
}

public class SA_StatusBar
{
	SA_StatusBar() { }

	static string mText = string.Empty;

	public static string text
	{
		get { return mText; }
		set
		{
			mText = value;
			Debug.Log("[StatusBar] " + value);
		}
	}
}
