using UnityEngine;

/// <summary>
/// Settings chosen in the Settings scene and read by the Game scene; static so they outlive scene
/// loads.
/// </summary>
public class GUISettingss : MonoBehaviour
{
	public static bool fasterRender = false;
	public static bool fullNewGame = false;
	public static string gameChain = string.Empty;
	public static bool startNewGame = true;
	public static int tileType = 0;
	public static int tableType = 0;
	public static int iSetType = 0;
	public static bool showInstructions = true;
	public static int iPlayerCount = 2;
	public static bool[] players = new bool[] { true, false, false, false };
	public static bool onlinemode = false;
	public static bool isMyTurn = false;
	public static bool passAndPlay = false;
	public static int iRackCount = 7;
	public static float volumeFX = 1.0f;
	public static int widthLimit = 1280;
	public static bool keepStealing = false;
	public static int selDifficulty = 1;
	public static bool isOrderClockwise = false;
}
