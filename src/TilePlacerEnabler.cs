/*
 * Switches off this object's collider on trigger contact with any Tile except the chain end its
 * placer guards, or with the other placer's Main child.
 */
using UnityEngine;

public class TilePlacerEnabler : MonoBehaviour
{
	public GameObject exceptTile;
	string otherParentName;
	// Use this for initialization
	void Start()
	{
		// Takes the opposite placer's name from the great-grandparent; it stays null if that name
		// matches neither placer.
		if (transform.parent.parent.parent != null) {
			if (transform.parent.parent.parent.name == "Tile Placer 1") {
				otherParentName = "Tile Placer 2";
			} else if (transform.parent.parent.parent.name == "Tile Placer 2") {
				otherParentName = "Tile Placer 1";
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (transform.parent != null) {
			if (transform.parent.name == "Tile Placer 1") {
				// Placer 1 exempts the chain's first tile, placer 2 its last.
				exceptTile = GameInfo.chainList [0];
				if (other.transform.parent != null && other.transform.parent.name == "Tile Placer 2" && other.name == "Main") {
					GetComponent<Collider> ().enabled = false;
				}
			} else if (transform.parent.name == "Tile Placer 2") {
				exceptTile = GameInfo.chainList [GameInfo.chainList.Count - 1];
				if (other.transform.parent != null && other.transform.parent.name == "Tile Placer 1" && other.name == "Main") {
					GetComponent<Collider> ().enabled = false;
				}
			}
		}
		// exceptTile is refreshed on each trigger, so it follows the current chain end.
		if (other.name == "Tile" && other.gameObject != exceptTile) {
			GetComponent<Collider> ().enabled = false;
		}
	}
}
