/*
 * Holds two static flags; OnlineManager clears disconnect once it has closed the connection.
 */
using UnityEngine;

public class GUINavegation : MonoBehaviour
{
	public static bool showNavigation = true;
	public static bool disconnect = false;
}
