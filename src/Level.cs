/*
 * Holds a level grid: a fixed maxsize-square integer map with object and ball arrays, plus offsets
 * that centre an x-by-y grid of tileSize tiles on the origin. The setters write map cells
 * directly.
 */
using UnityEngine;


public class Level
{
    public int[,] map;
    public GameObject[] objects;
    public GameObject[] balls;

    public int maxsize = 10;
    public float tileSize = 140;

    public int _xsize;
    public int _ysize;
    public float _xoffset;
    public float _yoffset;

    public int ballCounter = 0;

    public bool inited = false;

    public GameObject ball;
	public GameObject tile0;
	public GameObject tile1;

    public GameObject[] prefabs;
 
    public Level(int x, int y, float tileSize)
    {
        this._xsize = x;
        this._ysize = y;
        this.tileSize = tileSize;

        map = new int[maxsize, maxsize];
        objects = new GameObject[maxsize * maxsize];
        balls = new GameObject[maxsize * maxsize];

        for (int i = 0; i < maxsize; i++)
        {
            for (int j = 0; j < maxsize; j++)
            {
                map[i, j] = 0;
                objects[i] = null;
                balls[i] = null;
            }
        }

        // The size is halved with integer division first, so x=5 and tileSize=140 give -(2*140)-70
        // = -350.
        _xoffset = -(this._xsize / 2 * this.tileSize) - this.tileSize / 2;
        _yoffset = -(this._ysize / 2 * this.tileSize) - this.tileSize / 2;

        inited = true;
    }

    public void SetMapXY(int x, int y, int value) 
    { map[x, y] = value; }

    public void SetMapRow(int y, int[] data)
    {
        // Row y is the map's first index, and data longer than maxsize throws.
        for (int i = 0; i < data.Length; i++) 
        { map[y, i] = data[i]; }
    }

 
}
