/*
 * Looks up the English display text for a key.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// One static table shared by every caller; its keys are case-sensitive under the default
	/// comparer.
	/// </summary>
	static Dictionary<string, string> texts = new Dictionary<string, string>()
	{
		{ "WantToContinue", "Do you want to play another match?" },
		{ "WaitingConfirmation", "Waiting for the other player..." },
		{ "GuideTitle", "How to play" },
		{ "GuideMove", "Drag a tile onto a matching end of the chain, or double-click it." },
		{ "GuideMoveMob", "Drag a tile onto a matching end of the chain, or tap it twice." },
		{ "GuideDraw", "When no tile fits, click the tile beside your rack to draw." },
		{ "GuideDrawMob", "When no tile fits, tap the tile beside your rack to draw." },
		{ "GuideMore", "Press R to tidy the chain. Press any key to start." },
	};

	// Keys that are already English come back as they are.
	public static string GetText(string key)
	{
		string text;
		// GuideTitle gives How to play and an unknown Quit gives Quit; a null key throws
		// ArgumentNullException.
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
