/*
 * Holds the three sprite dictionaries that Initializer fills and keeps across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Data : MonoBehaviour
{
	public Dictionary<int, Sprite> FloorSprites;
	public Dictionary<int, Sprite> CurrentSprites;
	public Dictionary<int, Sprite> MarkedSprites;
}
