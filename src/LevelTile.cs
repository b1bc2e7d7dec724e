/*
 * Level tile data used by LevelController: tileLength returns size, and the next-tile index and
 * repeat count set the tile layout.
 */
using UnityEngine;

public class LevelTile : MonoBehaviour
{
	public GameObject forHighQuality;
	public MeshFilter tileGround;

	public int tileType;
	public int nextTileType;

	public int repeat;

	public float size;

	void Awake()
    {
    }

    public float tileLength
	{
		get
		{
			return size;
		}
	}

}
