/*
 * Holds per-tile state: two values, an id, owning player, placed and picked flags, previous pose,
 * two audio clips.
 */
using UnityEngine;

public class TileInfo : MonoBehaviour
{

    public int upperValue;
    public int lowerValue;
    public string id;
    public int playerOwner;
    public bool isPlaced = false;
    public bool isPicked = false;
    public Vector3 prevPos;
    public Vector3 prevRot;
    public AudioClip placedAudio;
    public AudioClip slideAudio;

}
