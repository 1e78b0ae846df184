/*
 * Wraps one instantiated copy of a tile prefab; setUp must run before setPosition, which reads
 * tileObject.
 */
using UnityEngine;

public class Tile : MonoBehaviour 
{
	public enum TileType
	{
		Normal,
	}

	public GameObject tileObject;
	public TileType type;

	public void setUp(GameObject tilePrefab, TileType type)
	{
		this.tileObject = Object.Instantiate(tilePrefab) as GameObject;
		this.type = type;
	}

	public void setPosition(Vector2 p)
	{
		Vector3 position = this.tileObject.transform.position;
		position.x = p.x;
		position.y = p.y;
		// Depth defaults to 1, with layer 11 pushed to 2 and layer 12 brought to 0.1.
		position.z = 1;
		if(tileObject.layer == 11) {
			position.z = 2;
		}
		else if(tileObject.layer == 12) {
			position.z = 0.1f;
		}
		this.tileObject.transform.position = position;
	}
};
