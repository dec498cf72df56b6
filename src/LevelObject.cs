using UnityEngine;

public class LevelObject : MonoBehaviour {

	public GameObject go;
	public int x;
	public int y;

    GameManager gm;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void setGameManager(GameManager gm)
    { this.gm = gm; }

    /// <summary>
    /// setGameManager must run first or gm is null here; clicks are reported only while status is
    /// "selected".
    /// </summary>
    void OnMouseDown()
    {
        if (gm.status == "selected")
        {
            gm.selectedTileCallBack(this);
			Debug.Log("ClickTile [" + x + ":" + y + "]");
        }
    }

}
