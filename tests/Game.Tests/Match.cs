using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a match through the host as README's start command does, with settings reset first.</summary>
public abstract class Match
{
	protected GameInfo GI => Camera.main.GetComponent<GameInfo>();
	protected PlayerContoller PC => Camera.main.GetComponent<PlayerContoller>();

	protected void Start(params string[] settings)
	{
		GUISettingss.gameChain = string.Empty;
		GUISettingss.onlinemode = GUISettingss.passAndPlay = GUISettingss.keepStealing = GUISettingss.isOrderClockwise = false;
		GUISettingss.showInstructions = false;
		GUISettingss.iPlayerCount = 2;
		GUISettingss.iRackCount = 7;
		GUISettingss.iSetType = 0;
		GUISettingss.selDifficulty = 1;
		GUISettingss.players = new[] { true, false, false, false };
		Screen.width = 1280;
		Screen.height = 720;
		Program.Start(new[] { "seed=1" }.Concat(settings).ToArray());
	}

	protected void Run(params string[] commands)
	{
		foreach (string c in commands)
			Program.Execute(c, System.IO.TextWriter.Null);
	}

	protected Transform Rack(int seat) => PC.transform.Find("Player " + (seat + 1)).GetChild(0);

	protected static string At(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return $"{s.x} {s.y}";
	}
}
