/*
 * Builds a grid of Tile components from a stream of prefabs: setSize allocates the array,
 * appendTiles fills it in row order from currentTileIndex and places each tile at the world
 * position of its cell plus a per-name offset, and simplify later turns off the colliders of
 * enclosed layer-13 tiles. Row 0 is drawn at the top, since getCurrentTilePosition flips y against
 * the map height.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileMap : MonoBehaviour
{
	public float tileWidth = 0.16f;
	public float tileHeight = 0.16f;

	public int width;
	public int height;

	private int currentTileIndex;
	private Tile[] tileList;

	public void setSize(int width, int height)
	{
		this.width = width;
		this.height = height;
		// One slot more than width*height; appending past that slot throws
		// IndexOutOfRangeException.
		this.tileList = new Tile[width*height+1];
	}

	public void appendTiles(GameObject tile, int count)
	{
		Tile.TileType type = Tile.TileType.Normal;
		
		for(int i = 0; i < count; i++)
		{
			if(tile == null)
			{
				// A null prefab leaves an empty cell but still advances the index, so later tiles
				// stay in their columns.
				tileList[currentTileIndex] = null;
			}
			else
			{
				tileList[currentTileIndex] = gameObject.AddComponent<Tile>();
				tileList[currentTileIndex].setUp(tile, type);
				tileList[currentTileIndex].setPosition(getCurrentTilePosition() + getOffsetForTile(tile.name));
			}
			currentTileIndex += 1;
		}
	}

	public void simplify()
	{
		// Edge cells are skipped so every neighbor index stays inside the grid.
		for(int x = 1; x < width-1; x++)
		{
			for(int y = 1; y < height-1; y++)
			{
				Tile center = tileList[x + y * width];
				if(center == null)
					continue;
				if(center.tileObject.layer != 13)
					continue;

				Tile left= tileList[x-1 + y * width];
				Tile right = tileList[x+1 + y * width];
				Tile up = tileList[x + (y + 1) * width];
				Tile down = tileList[x + (y - 1) * width];

				// Unity's bool conversion on Tile is false for null, so any empty neighbor keeps
				// the center collider on.
				if(left && left.tileObject.layer == 13
				   && right && right.tileObject.layer == 13
				   && up && up.tileObject.layer == 13
				   && down && down.tileObject.layer == 13)
				{
					center.tileObject.collider2D.enabled = false;
				}
			}
		}
	}

	
	public Vector2 getCurrentTilePosition()
	{
		Vector2 p = new Vector2();
		p.x = currentTileIndex % width; //x
		// Example: width 10 and index 23 give column 3 and row 2, so with height 5 the result is
		// (0.48, 0.8 - 0.32 = 0.48).
		p.y = (currentTileIndex - p.x) / width; //y
		p.x = p.x * tileWidth;
		p.y = p.y * tileHeight;
		p.y = height*tileHeight - p.y;
		
		return p;
	}

	public Vector2 getSizeInPixel()
	{
		return new Vector2(width*tileWidth, height*tileHeight);
	}

	private Vector2 getOffsetForTile(string name)
	{
		//floating objects
		List<string> floats = new List<string>
		{"furniture1","furniture2", "furniture3", "furniture4", "furniture5", "furniture7","furniture8" };

		//rainbows (because they are bigger than panels).
		List<string> rainbows = new List<string>
		{"rainbow_1","rainbow_2", "rainbow_3", "rainbow_4", "rainbow_5","rainbow_6","rainbow_7","rainbow_8","rainbow_9"};

		//cloudy pillars
		List<string> clouds = new List<string>
		{"background_clouds_1","background_clouds_2", "background_clouds_3", "background_clouds_4", "background_clouds_5", "background_clouds_6", "background_clouds_7", "background_clouds_8","foregrounds_clouds_1","foregrounds_clouds_2","foregrounds_clouds_3"};		


		// List.Contains matches whole names, so rainbow_10 to rainbow_15 fall through to the
		// checks below; the first match wins.
		if(floats.Contains(name))
			return new Vector2(-0.08f, 0.08f);

		else if(rainbows.Contains(name))
			return new Vector2(+0.08f, -0.08f);
			
		else if(clouds.Contains(name))
			return new Vector2(-0.08f, +0.08f);


		
		else if(name == "rainbow_12" || name == "rainbow_13")
			return new Vector2(0.08f, 0);

		else if(name == "furniture6")
			return new Vector2(-0.08f, 0.24f);

		else if(name == "rainbow_10" || name == "rainbow_11" || name == "rainbow_14")
			return new Vector2(0f, -0.08f);

		else if(name == "rainbow_15")
			return new Vector2(0.48f, -0.32f);

		else if(name.Contains("new_clouds"))
			return new Vector2(-0.08f, 0.08f);
		
		else
			return Vector2.zero;
	}
}
