/*
 * Coroutines that test whether tiles fit against placers by counting child colliders, other than
 * "Main" and "UpAux", that are left disabled. CheckPlacers hides this placer and the tile, waits,
 * counts, restores both after a second wait, then calls ResetAdjacentTiles. CheckAdjacentTiles
 * does a similar count on both of PlayerContoller's pip placers. Either method calls
 * GameInfo.RearrangeChain when exactly five are disabled. Both return IEnumerator, so they must be
 * started as coroutines.
 */
using UnityEngine;
using System.Collections;

public class PlacerInfo : MonoBehaviour 
{
	public int pipData = 0;
	public int firstUpper = 0;
	public int firstLower = 0;
	public Transform circuitChecherPosition;
	public GameObject circuitChecher;
	public GameObject tilePlacerEnabler;

	//Checks if piece can be placed on a given placer
	public IEnumerator CheckPlacers(bool isDouble, GameObject tile, float waitTime)
	{
		// Stays 0 for doubles, so only non-double tiles can trigger RearrangeChain here.
		int numOfCollidersDissabled = 0;

		// A placer named "First" skips the check and only resets adjacent tiles.
		if (transform.name != "First")
		{
			//Dissable Placer
			this.gameObject.SetActive (false);
			
			//Dissable tile
			tile.GetComponent<Collider>().enabled = false;
			
			//Wait a moment 
			yield return new WaitForSeconds(waitTime);
			
			//Check non-double
			if (tile.GetComponent<TileInfo>().upperValue != tile.GetComponent<TileInfo>().lowerValue)
			{
				foreach (Transform t in transform)
				{
					// Children without a collider are skipped, and so are enabled colliders.
					if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux" && !t.GetComponent<Collider>().enabled)
					{
						numOfCollidersDissabled++;
					}
				}
			}

			//Check double
			else
			{
				// A double spawns the circuitChecher prefab at circuitChecherPosition instead of
				// counting.
				Instantiate (circuitChecher, circuitChecherPosition.position, circuitChecherPosition.rotation);
			}

			// Exactly five triggers a rearrangement; four or six do not.
			if (numOfCollidersDissabled == 5)
			{
				GameInfo gi = Camera.main.GetComponent<GameInfo>();

				gi.RearrangeChain();
			}
			
			//Allow placer to be used and tile enabled
			yield return new WaitForSeconds(waitTime);
			// Restored only after a second waitTime, so the check spans two waits.
			this.gameObject.SetActive (true);
			tile.GetComponent<Collider>().enabled = true;
		}

		// Runs for every placer, including "First".
		ResetAdjacentTiles(tile);
	}
	
	public void ResetAdjacentTiles(GameObject tile)
	{
		//Check non-double
		if (tile.GetComponent<TileInfo>().upperValue != tile.GetComponent<TileInfo>().lowerValue)
		{
			foreach (Transform t in transform)
			{
				if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux")
				{
					// Re-enables every collider under each qualifying child's first child; this
					// requires that child to exist.
					foreach (Transform p in t.GetChild(0))
					{
						p.GetComponent<Collider>().enabled = true;
					}
				}
			}
		}
	}

	public IEnumerator CheckAdjacentTiles()
	{
		int pip_1_Counter = 0;
		int pip_2_Counter = 0;
		GameInfo GI = Camera.main.GetComponent<GameInfo>();
		PlayerContoller PC = Camera.main.GetComponent<PlayerContoller>();
		GameObject exceptTile = null;

		// Placer 1 uses the chain's first tile and placer 2 its last; any other name leaves
		// exceptTile null.
		if (transform.name == "Tile Placer 1")
		{
			exceptTile = GameInfo.chainList[0];
		}
		else if (transform.name == "Tile Placer 2")
		{
			exceptTile = GameInfo.chainList[GameInfo.chainList.Count-1];
		}

		//Wait for end of reposition
		yield return new WaitForSeconds(1.5f);
		// For 0.25 s, each qualifying child gets a frozen, gravity-free Rigidbody and a
		// TilePlacerEnabler holding exceptTile.
		foreach (Transform t in PC.pipPlacer_1)
		{
			if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux")
			{
				if (!t.GetComponent<Rigidbody>())
				{
					t.gameObject.AddComponent<Rigidbody>();
				}
				t.GetComponent<Rigidbody>().useGravity = false;
				t.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

				if (!t.GetComponent<TilePlacerEnabler>())
				{
					t.gameObject.AddComponent<TilePlacerEnabler>();
				}
				t.GetComponent<TilePlacerEnabler>().exceptTile = exceptTile;

				Destroy(t.GetComponent(typeof(Rigidbody)), 0.25f);
				Destroy(t.GetComponent<TilePlacerEnabler>(), 0.25f);
			}
		}
		foreach (Transform t in PC.pipPlacer_2)
		{
			if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux")
			{
				if (!t.GetComponent<Rigidbody>())
				{
					t.gameObject.AddComponent<Rigidbody>();
				}
				t.GetComponent<Rigidbody>().useGravity = false;
				t.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

				if (!t.GetComponent<TilePlacerEnabler>())
				{
					t.gameObject.AddComponent<TilePlacerEnabler>();
				}
				t.GetComponent<TilePlacerEnabler>().exceptTile = exceptTile;

				Destroy(t.GetComponent(typeof(Rigidbody)), 0.25f);
				Destroy(t.GetComponent<TilePlacerEnabler>(), 0.25f);
			}
		}
		// Waits past the 0.25 s removals before counting.
		yield return new WaitForSeconds(0.5f);
		foreach (Transform t in PC.pipPlacer_1)
		{
			// Counts only when the chain's first tile is not a double.
			if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux" && !t.GetComponent<Collider>().enabled && GameInfo.chainList[0].GetComponent<TileInfo>().upperValue != GameInfo.chainList[0].GetComponent<TileInfo>().lowerValue)
			{
				pip_1_Counter++;
			}
		}
		if (pip_1_Counter == 5)
		{
			GI.RearrangeChain();
		}
		foreach (Transform t in PC.pipPlacer_2)
		{
			if (t.GetComponent<Collider>() && t.name != "Main" && t.name != "UpAux" && !t.GetComponent<Collider>().enabled && GameInfo.chainList[GameInfo.chainList.Count-1].GetComponent<TileInfo>().upperValue != GameInfo.chainList[GameInfo.chainList.Count-1].GetComponent<TileInfo>().lowerValue)
			{
				pip_2_Counter++;
			}
		}
		// Each end is checked separately, so RearrangeChain may run twice.
		if (pip_2_Counter == 5)
		{
			GI.RearrangeChain();
		}
	}
}
