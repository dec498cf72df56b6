/*
 * A board-jumping puzzle: each level's grid spawns holes and balls on a rotating table, and a ball
 * jumps over an orthogonally adjacent ball into an empty hole two cells away, which removes the
 * jumped ball. Ball and LevelObject components report clicks through selectedCallBack,
 * selectedTileCallBack and removeBall, which update the shared map and recount legal jumps in
 * checkPositions2 to decide a win or a loss. A countdown in Update sets the star rating. Start
 * first loads a server JSON message and then shows menu panels, all switched through hidePanels.
 * The status string and saveStatus carry state across these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Scene controller; Start publishes itself through the static instance field so other components
/// can reach it.
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Created in Start and used for adverts, the connectivity check, the ad priority list from the
	/// server and saving a level's stars.
	/// </summary>
	private VELVATIX_GameToolsLib	gameToolsLib;

	/// <summary>
	/// 1 only when the server reply has forceupdate equal to "1"; showCheckMessage then opens the
	/// update page.
	/// </summary>
	private int	msg_forceupdate;
	private int msg_force;

	/// <summary>
	/// Sent as query parameters to the server, and app_version is compared with the server's build
	/// number to decide whether an update is required.
	/// </summary>
	public static int	app_id = 1;
	public static int	app_version = 3;
	public static int	app_platform = 1;
	
	/// <summary>
	/// Defaults kept when the server reply lacks the matching key; msg_app_version equal to
	/// app_version means no update is required.
	/// </summary>
	private	int 	msg_app_version = 3;
	private int		msg_id = 1;
	private string 	msg_text = "msg text5";
	
	public	static GameManager instance;
	
	/// <summary>
	/// Cycles from 0 to 0.4 seconds in Update so that a blinking star is hidden for the first 0.2
	/// seconds of each cycle and shown for the rest.
	/// </summary>
	private float	starTimer;

	public Sprite starOn;
	public Sprite starOff;
	
	/// <summary>
	/// Filled in creation order by instantiateObjects; a removed ball's slot is set to null rather
	/// than compacted, so loops scan up to ballCounter.
	/// </summary>
	public GameObject[]	balls;

	public GameObject[]	objects;
	
	public GameObject ball;
	/// <summary>
	/// Indexed map[x, y]: 0 is an empty hole, 1 a hole holding a ball, 2 a cell with no tile at
	/// all.
	/// </summary>
	public int[,] map;
	public GameObject table;
	public GameObject tile0;
	public GameObject tile1;
	public GameObject 	panel_loading;
	public GameObject 	panel_loading_text;
	public GameObject 	panel_loading_button;
	public GameObject 	panel_level;
	public GameObject 	panel_start;
	public GameObject	panel_game;
	public GameObject 	panel_win_menu;
	public GameObject 	panel_loose_menu;
	public GameObject 	panel_ingame_menu;
	public GameObject 	panel_credits;
	public GameObject 	panel_settings;
	public GameObject 	panel_help;
	public GameObject   panel_time_line;
	public GameObject	panel_time_star1;
	public GameObject   panel_time_star2;
	public GameObject   panel_time_star3;

	public int		maxsize = 10;
	
	public static GameObject[] prefabs;
	/// <summary>
	/// Replaced by setLevel, which Start calls with _gap, so tiles are spaced 0.08 units apart.
	/// </summary>
	private float tileSize = 140;
	/// <summary>
	/// Counts legal jumps rather than movable balls, so one ball with two jumps adds 2.
	/// </summary>
	public int possible = 0;
	public int _xsize;
	public int _ysize;
	private int level;
	private int starCount;
	
	private bool rotateTable;
	private bool timerenable;
	public static bool soundEnable;
	/// <summary>
	/// Midpoint of the last accepted jump, written by selectedTileCallBack and read by removeBall
	/// to find the ball to delete.
	/// </summary>
	public int xposHalf;
	public int yposHalf;
	/// <summary>
	/// Drives the flow: board clicks act only in some states, showCheckMessage advances through its
	/// own values, and Update pauses rotation during "setup".
	/// </summary>
	public string status = "selectBall";
	/// <summary>
	/// With 9 columns and spacing 0.08 this is -0.32, so columns 0 to 8 sit at -0.32 to 0.32 and
	/// the board is centred on the table.
	/// </summary>
	public float _xoffset;
	public float _yoffset;
	public static float _gap = 0.08f;
	public static float _ball_y = 0.1f;
	public static float  _hole_z = 0.06f;
	public static float _ball_clicked_y = 0.12f;
	
	/// <summary>
	/// ballCounter is how many balls were created and stays fixed during play, while ballNumber
	/// counts those still on the board.
	/// </summary>
	public int ballCounter;
	public int ballNumber;
	public Ball selectedBall;
	public LevelObject selectedTile;
	
	public Text		ballsLabel;
	public Text		levelLabel;
	
	public Text		soundStateLabel1;
	public Text		soundStateLabel2;
	public Text		rotateStateLabel1;
	public Text		rotateStateLabel2;
	public Text		help1;
	public Text		help2;
	
	public GameObject help_page_button1;
	public GameObject help_page_button2;
	
	/// <summary>
	/// Status saved when the in-game menu opens and restored by menuShowGame.
	/// </summary>
	public string	saveStatus;
	
	public Material okMaterial;
	public Material noMaterial;

	/// <summary>
	/// Seconds left, counted down in Update from maxTime, which is 4 seconds per starting ball.
	/// </summary>
	private float timer;
	private float maxTime;

	/// <summary>
	/// 0 means help was opened from the main menu; any other value returns to the game.
	/// </summary>
	private int helpMode;
	private int maxLevel;
	
	/// <summary>
	/// Logs the screen name locally and to Google Analytics.
	/// </summary>
	public static void sendAnalitycs(string str) 
	{
		Debug.Log("SendAnalitycs:"+str);
		GoogleAnalyticsV3.instance.LogScreen(str);
	}
	
	/// <summary>
	/// Coroutine started from Start; the query carries app_id, app_version and app_platform.
	/// </summary>
	public IEnumerator VELVATIX_LoadJSON()
	{
		string url = "http://games.example/app/appctrl.php?id=" + app_id + "&ver=" + app_version + "&platform=" + app_platform;
		WWW www = new WWW (url);
		// Suspends until the download finishes or fails.
		yield return www;
		if (www.error == null)
		{
			Debug.Log("Loaded following JSON string" + www.text);
			//JSON decoding
			processJSON(www.text);
			
			// Runs only after processJSON has filled the msg_ fields, which showCheckMessage
			// compares.
			showCheckMessage();
		} else {
			Debug.Log("ERROR: " + www.error);
			// A failed request skips the server message and goes straight to the main menu.
			menuShowStart();
		}
	}


	void Start ()
	{
		gameToolsLib = new VELVATIX_GameToolsLib();

		instance = this;
		starTimer = 0;
		hidePanels();
		
		// GetInt returns 0 for a missing key; setSound and setRotate store 2 for on and 1 for off,
		// so both 0 and 2 mean on and a fresh install starts with sound and rotation enabled.
		int prSound = PlayerPrefs.GetInt("sound_enable");
		int prRotate = PlayerPrefs.GetInt("rotate_enable");
		
		if (prSound == 0 || prSound == 2)
		{
			soundEnable = true;
		}
		else
		{
			soundEnable = false;
		}
		
		
		if (prRotate == 0 || prRotate == 2)
		{
			rotateTable = true;
		}
		else
		{
			rotateTable = false;
		}
		
		// Builds the 9 by 9 map and arrays once; levels only rewrite map cells and replace
		// objects.
		setLevel(9,9,_gap);
		
		level = 1;
		// Also bounds the level select loop and menuNextLevel.
		maxLevel = 15;
		
		panel_loading.SetActive(true);
		
		gameToolsLib.loadAdverts();
		
		// Only with a connection, and app_platform below 5, is the server asked; status "loaddata"
		// tells showCheckMessage that it is on its first pass.
		if (app_platform < 5 && gameToolsLib.CheckForInternetConnection()) 
		{
				status = "loaddata";
				Debug.Log ("Internet available");
				StartCoroutine (VELVATIX_LoadJSON());
		} else {
				Debug.Log ("Internet NOT available");
				menuShowStart();
		}
	}
	
	/// <summary>
	/// Each key is read only when present and non-null, otherwise the previous value stays, except
	/// msg_forceupdate, which falls back to 0.
	/// </summary>
	public void processJSON(string s)
	{
		JsonData 	jsondata = JsonMapper.ToObject(s);
		if (jsondata.ContainsKey("forceupdate") && jsondata["forceupdate"] != null)
		{
			if (jsondata["forceupdate"].ToString() == "1")
			{msg_forceupdate = 1;} else {msg_forceupdate = 0;}
		} else {msg_forceupdate = 0;}
		
		if (jsondata.ContainsKey("build") && jsondata["build"] != null)
		{
			// int.Parse throws on a value that is not a plain integer, stopping the remaining keys
			// from being read.
			msg_app_version = int.Parse( jsondata["build"].ToString() );
		}

		if (jsondata.ContainsKey("message") && jsondata["message"] != null)
		{
			msg_text = jsondata["message"].ToString();
		}
		
		if (jsondata.ContainsKey("forcemessage") && jsondata["forcemessage"] != null)
		{
			msg_force = int.Parse(jsondata["forcemessage"].ToString() );
		}
		
		if (jsondata.ContainsKey("messageid") && jsondata["messageid"] != null)
		{
			msg_id = int.Parse( jsondata["messageid"].ToString() );
		}

		if (jsondata.ContainsKey("adpriority") && jsondata["adpriority"] != null)
		{
			// The server list replaces the library's ad priority array completely, keeping its
			// order.
			gameToolsLib.adprior = new int[jsondata["adpriority"].Count];
			for(int i = 0; i< jsondata["adpriority"].Count; i++)
			{
				gameToolsLib.adprior[i] = int.Parse(jsondata["adpriority"][i].ToString());
				Debug.Log("adpriority:"+jsondata["adpriority"][i]);
			}
		}
	}

	/// <summary>
	/// A small state machine advanced by repeated calls. First pass ("loaddata"): with the server
	/// build not newer, status becomes "msg_update" and then immediately "msg_show", showing a new
	/// or forced message or the main menu. With a newer build it shows the update notice instead. A
	/// later call in "msg_update" opens the update page when forced, otherwise shows the message; a
	/// call in "msg_show" opens the main menu.
	/// </summary>
	public void showCheckMessage()
	{
		if (status == "msg_update")
		{
			if (msg_forceupdate == 1) 
			{
				Application.OpenURL(VELVATIX_Constants.VELVATIX_API_ADDRESS + "?id=" + app_id + "&ver=" + app_version + "&platform=" + app_platform);
				status = "force";
			}
			
		}
		
		// Id of the last message shown, 0 if none; a message appears only when the server id is
		// higher or the message is forced.
		int pr_msg_id = PlayerPrefs.GetInt ("msg_id");

		if (status == "msg_show")
		{
			menuShowStart ();
		}
		// Example: app_version 3, server build 3: status becomes "msg_update" and falls into the
		// next block in this same call.
		if (status == "loaddata" && msg_app_version <= app_version)
		{
				status = "msg_update";
			
		}
		
			if (status == "msg_update")
			{
				status = "msg_show";
				panel_loading_button.SetActive(true);
				if (msg_id > pr_msg_id || msg_force == 1)
				{
					// Saving the id first means the same message is not shown again on the next
					// launch unless forced.
					PlayerPrefs.SetInt ("msg_id", msg_id);
					panel_loading_text.GetComponent<Text>().text = msg_text;
					
				} else {
					menuShowStart();
				}
			}
		
		// Reached with "loaddata" only when the server build is newer, e.g. build 4 against
		// app_version 3.
		if (status == "loaddata")
		{
			if (msg_app_version > app_version)
			{
					status = "msg_update";
					panel_loading_text.GetComponent<Text>().text = "Please update your \n application before start.";
        			panel_loading_button.SetActive(true);
			} else {
				menuShowStart();
			}
		}
	}

	
	public void  menuOpenTwitter()
	{
		sendAnalitycs("Menu:OpenTwitter");
		Application.OpenURL (VELVATIX_Constants.VELVATIX_TWITTER_ADDRESS);
	}

	public void  menuOpenWebsite()
	{
		sendAnalitycs("Menu:OpenWebsite");
		Application.OpenURL (VELVATIX_Constants.VELVATIX_WEB_ADDRESS);
	}

	public void  menuOpenFacebook()
	{
		sendAnalitycs("Menu:OpenFacebook");
		Application.OpenURL (VELVATIX_Constants.VELVATIX_FACEBOOK_ADDRESS);
	}

	public void  menuOpenGooglePlus()
	{
		sendAnalitycs("Menu:OpenGooglePlus");
		Application.OpenURL (VELVATIX_Constants.VELVATIX_GOOGLEPLUS_ADDRESS);
	}
	
	/// <summary>
	/// Button index n is zero-based; n = 0 opens level 1, so the switch's case 0 layout is never
	/// chosen here.
	/// </summary>
	public void menuLevelSelectClick (int n)
	{  
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
		hidePanels ();
		panel_game.SetActive (true);
		level = n+1;
		Debug.Log("level:"+level);
		setLevelData();
	}

	public void showLoadingMessage(string s)
	{
		panel_loading_text.GetComponent<Text>().text = s;
        panel_loading_button.SetActive(true);
	}
	
	/// <summary>
	/// The timer bar and star icons are not panels here and stay visible.
	/// </summary>
	public void hidePanels()
	{
		panel_loading.SetActive(false);
		panel_game.SetActive (false);
		panel_ingame_menu.SetActive (false);
		panel_start.SetActive (false);
		panel_level.SetActive (false);
		panel_credits.SetActive (false);
		panel_win_menu.SetActive (false);
		panel_loose_menu.SetActive (false);
		panel_settings.SetActive (false);
		panel_help.SetActive (false);
		
	}
	
	public void menuShowCredits()
	{
		sendAnalitycs("Menu:Credits");
		status = "credits";
		hidePanels ();
		panel_credits.SetActive (true);
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
	}

	public void menuShowSettings()
	{
		status = "settings";
		hidePanels ();
		panel_settings.SetActive (true);
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
	}

	/// <summary>
	/// Resumes after the in-game menu: status returns to the saved value and the countdown
	/// restarts.
	/// </summary>
	public void menuShowGame()
	{
		hidePanels ();
		status = saveStatus;
		panel_game.SetActive (true);
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
		timerenable = true;
	}
	
	/// <summary>
	/// Advancing loads only while level stays within maxLevel (15).
	/// </summary>
	public void menuNextLevel()
	{
		level++;
		if (level <= maxLevel) {
			setLevelData ();
		}
	}
	
	/// <summary>
	/// Pauses the countdown and remembers the board state for menuShowGame.
	/// </summary>
	public void menuShowIngameMenu()
	{
		timerenable = false;
		saveStatus = status;
		status = "ingamemenu";
		hidePanels ();
		Debug.Log ("ingame menu");
		panel_ingame_menu.SetActive (true);
		showStates();
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
	}

	public void menuWinGame()
	{
		sendAnalitycs("Menu:WinGame");
		status = "win";
		hidePanels ();

		panel_win_menu.SetActive (true);
		
		// The first star is always shown on a win; the others follow starCount from the last
		// Update frame.
		panel_win_menu.transform.FindChild ("star1").gameObject.SetActive(true);
		panel_win_menu.transform.FindChild ("star2").gameObject.SetActive(starCount>1?true:false);
		panel_win_menu.transform.FindChild ("star3").gameObject.SetActive(starCount>2?true:false);

		gameToolsLib.showAdvert();
		
	}
	
	public void app_quit()
	{
		sendAnalitycs("Menu:AppQuit");
		Application.Quit();
	}


	public void menuLooseGame()
	{
		sendAnalitycs("Menu:LooseGame");
		status = "loose";
		hidePanels ();
		panel_loose_menu.SetActive (true);
		gameToolsLib.showAdvert();
	}
	
	/// <summary>
	/// Returns to wherever help was opened from, as recorded by menuShowHelp.
	/// </summary>
	public void menuHelpBack()
	{
		if (helpMode == 0) {
			menuShowStart();	
		} else {
			menuShowGame();
		}
	}

	/// <summary>
	/// Page 0 shows the first text and only the button for the other page; any other value shows
	/// the second page.
	/// </summary>
	public void menuShowHelpPage(int page)
	{
		if (page == 0) {
			help1.enabled = true;
			help2.enabled = false;
			help_page_button1.SetActive(false);
			help_page_button2.SetActive(true);
		} else {
			help1.enabled = false;
			help2.enabled = true;
			help_page_button2.SetActive(false);
			help_page_button1.SetActive(true);
		}
	}

	public void menuShowHelp(int mode)
	{
		sendAnalitycs("Menu:Help");
		helpMode = mode;
		status = "help";
		hidePanels ();
			panel_help.SetActive (true);
			menuShowHelpPage(0);
			AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
	}

	public void menuShowStart()
	{
		sendAnalitycs("Menu:Main");
		
		status = "mainmenu";
		hidePanels ();
		panel_start.SetActive (true);
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
	}
	/// <summary>
	/// Cancels any lifted ball first so that it settles back into its hole.
	/// </summary>
	public void menuShowLevelSelect()
	{
		sendAnalitycs("Menu:LevelSelect");
		selectCancelCallBack();
		status = "levelselect";
		hidePanels ();
		panel_level.SetActive (true);
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
		// Expects children named Button_level_1 to Button_level_15, each with star1 to star3
		// images.
		for (int i = 1; i <= maxLevel; i ++) 
		{
			Debug.Log("level:"+i);
			GameObject button = panel_level.transform.FindChild("Button_level_"+i).gameObject;
			
			// Stars stored for the level, 0 when never won; e.g. 2 lights star1 and star2 only.
			int star_count = PlayerPrefs.GetInt("level_"+i);
			
			button.transform.FindChild("star1").GetComponent<Image>().sprite = star_count > 0 ? starOn : starOff;
			button.transform.FindChild("star2").GetComponent<Image>().sprite = star_count > 1 ? starOn : starOff;
			button.transform.FindChild("star3").GetComponent<Image>().sprite = star_count > 2 ? starOn : starOff;
		}
	}
	
	/// <summary>
	/// The same text goes to two labels each, so both menus that show the settings stay in step.
	/// </summary>
	public void showStates()
	{
		string marksoundstate = "SOUND:"+(soundEnable ? "ON" : "OFF");
		string markrotatestate = "ROTATION:"+(rotateTable ? "ON" : "OFF");
		soundStateLabel1.text = marksoundstate;
		soundStateLabel2.text = marksoundstate;
		rotateStateLabel1.text = markrotatestate;
		rotateStateLabel2.text = markrotatestate;
	}
	
	public void setSound()
	{
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
		
		soundEnable = !soundEnable;
		showStates();
		
		// Stored as 2 or 1, never 0, so the 0 default in Start stays distinguishable from an
		// explicit off.
		PlayerPrefs.SetInt("sound_enable", (soundEnable==true)?2:1);
	}
	
	public void setRotate()
	{
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_btn_click);
		rotateTable = !rotateTable;
		showStates();
	
		PlayerPrefs.SetInt("rotate_enable", (rotateTable==true)?2:1);
		sendAnalitycs("Menu:SetRotate="+rotateTable.ToString());
	}
	
	/// <summary>
	/// Resets the board for the current level: destroys old tiles and balls, writes the layout,
	/// creates new objects, checks moves and starts the timer.
	/// </summary>
	public void setLevelData()
	{
		// Called first, so the game panel is visible and timerenable is set before the board is
		// rebuilt.
		menuShowGame();
		
		sendAnalitycs("Menu:LevelSelect:"+level.ToString());
		AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_startGame);
		
		// DestroyImmediate removes the old objects before new ones are created in this same call.
		for (int i = 0; i < balls.Length; i++) 
		{
			if(balls[i] != null)
				DestroyImmediate (balls [i]);
		}
		
		for (int i = 0; i < objects.Length; i++) 
		{
			if(objects[i] != null)
			
				DestroyImmediate (objects [i]);
		}
		
		// Each case writes rows 0 to 8; a level outside 0 to 15 keeps the previous map values.
		switch (level)
		{
		case 0:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,0,0,0,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,0,0,0,0,0,0,0});
			SetMapRow (4, new int[9]{0,0,0,0,0,0,0,0,0});
			SetMapRow (5, new int[9]{0,0,0,0,0,0,0,0,0});
			
			SetMapRow (6, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;
		case 1:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,0,1,0,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,0,1,1,1,0,0,0});
			SetMapRow (4, new int[9]{0,0,0,0,1,0,0,0,0});
			SetMapRow (5, new int[9]{0,0,0,0,1,0,0,0,0});

			SetMapRow (6, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
		break;
		case 2:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,0,1,0,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,0,0,1,0,0,0,0});
			SetMapRow (4, new int[9]{0,0,1,1,1,1,1,0,0});
			SetMapRow (5, new int[9]{0,0,0,0,1,0,0,0,0});

			SetMapRow (6, new int[9]{2,2,2,0,1,0,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;
		case 3:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,0,1,1,1,0,0,0});
			SetMapRow (4, new int[9]{0,0,0,1,0,1,0,0,0});
			SetMapRow (5, new int[9]{0,0,0,0,0,0,0,0,0});
			
			SetMapRow (6, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;
		case 4:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,0,1,0,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,0,1,1,1,0,0,0});
			SetMapRow (4, new int[9]{0,0,1,1,1,1,1,0,0});
			SetMapRow (5, new int[9]{0,1,1,1,1,1,1,1,0});
	
			SetMapRow (6, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;
		case 5:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,1,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,1,1,1,1,1,0,0});
			SetMapRow (4, new int[9]{0,0,0,0,1,0,0,0,0});
			SetMapRow (5, new int[9]{0,0,0,0,1,0,0,0,0});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
		break;
		case 6:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{2,2,1,1,1,1,1,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,0,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,1,1,1,1,1,2});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;
		case 7:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,1,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,1,1,1,1,1,0,0});
			SetMapRow (4, new int[9]{0,0,0,1,1,1,0,0,0});
			SetMapRow (5, new int[9]{0,0,1,1,1,1,1,0,0});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
		break;
		case 8:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,0,1,0,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{0,0,1,1,1,1,1,0,0});
			SetMapRow (4, new int[9]{0,1,1,1,0,1,1,1,0});
			SetMapRow (5, new int[9]{0,0,1,1,1,1,1,0,0});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;
		case 9:
			SetMapRow (0, new int[9]{2,2,2,0,0,0,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{0,1,1,0,1,1,1,1,0});
			SetMapRow (4, new int[9]{0,1,1,1,1,1,1,1,0});
			SetMapRow (5, new int[9]{0,1,1,1,1,1,1,1,0});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,0,0,0,2,2,2});	
			break;

		case 10:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,2,1,1,1,1,1,2,2});
			SetMapRow (2, new int[9]{2,1,1,2,1,1,1,1,2});
			
			SetMapRow (3, new int[9]{2,1,1,1,1,1,2,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,0,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,2,1,1,1,1,1,2});

			SetMapRow (6, new int[9]{2,1,1,1,1,2,1,1,2});
			SetMapRow (7, new int[9]{2,2,1,1,1,1,1,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;

		case 11:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,1,1,2});
			SetMapRow (2, new int[9]{2,2,1,1,1,1,0,1,2});
			
			SetMapRow (3, new int[9]{2,1,1,0,1,1,1,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,2,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,1,1,0,1,1,2});

			SetMapRow (6, new int[9]{2,1,0,1,1,1,1,2,2});
			SetMapRow (7, new int[9]{2,1,1,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;

		case 12:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (2, new int[9]{2,2,2,1,1,1,2,2,2});
			
			SetMapRow (3, new int[9]{2,0,1,1,1,1,1,0,2});
			SetMapRow (4, new int[9]{2,1,1,1,1,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,1,1,1,1,1,2});

			SetMapRow (6, new int[9]{2,2,2,1,1,1,2,2,2});
			SetMapRow (7, new int[9]{2,2,2,1,0,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;

		case 13:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,2,2,1,1,1,1,2,2});
			SetMapRow (2, new int[9]{2,2,2,2,1,1,2,1,2});
			
			SetMapRow (3, new int[9]{2,1,2,1,1,1,1,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,0,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,1,1,1,2,1,2});

			SetMapRow (6, new int[9]{2,1,2,1,1,2,2,2,2});
			SetMapRow (7, new int[9]{2,2,1,1,1,1,2,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;

		case 14:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,2,1,1,1,1,1,1,2});
			SetMapRow (2, new int[9]{2,1,2,1,1,1,1,1,2});
			
			SetMapRow (3, new int[9]{2,1,1,1,1,2,1,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,0,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,2,1,1,1,1,2});

			SetMapRow (6, new int[9]{2,1,1,1,1,1,2,1,2});
			SetMapRow (7, new int[9]{2,1,1,1,1,1,1,2,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;

		
		case 15:
			SetMapRow (0, new int[9]{2,2,2,2,2,2,2,2,2});
			SetMapRow (1, new int[9]{2,1,1,1,1,1,1,1,2});
			SetMapRow (2, new int[9]{2,1,2,1,1,1,1,1,2});
			
			SetMapRow (3, new int[9]{2,1,1,1,1,2,1,1,2});
			SetMapRow (4, new int[9]{2,1,1,1,0,1,1,1,2});
			SetMapRow (5, new int[9]{2,1,1,2,1,1,1,1,2});

			SetMapRow (6, new int[9]{2,1,1,1,1,1,2,1,2});
			SetMapRow (7, new int[9]{2,1,1,1,1,1,1,1,2});
			SetMapRow (8, new int[9]{2,2,2,2,2,2,2,2,2});	
		break;
		
		
		}
		
		status = "setup";
		
		instantiateObjects();
		
		// Leaves the board ready for a ball to be picked.
		status = "selectBall";
		
		// Needs ballCounter and the ball array filled by instantiateObjects; a level that starts
		// with no legal jump ends at once.
		checkPositions2();
		
		// Example: level 1 has 6 balls, giving a 24 second limit.
		maxTime = ballNumber * 4;
		timer = maxTime;
		
		timerenable = true;
		
	}

	/// <summary>
	/// Runs each frame: shrinks the time bar, sets starCount from the time left, blinks a star that
	/// is about to be lost, updates the ball label and spins the table.
	/// </summary>
	void Update()
	{
		if (timerenable) {
			timer -= Time.deltaTime;
			if (timer < 0) {
				timer = 0;
			}
			
			// The bar is 20.96 units wide at full time. With 12 of 24 seconds left the width is
			// 10.48, the centre moves left by 5.24, and the left edge stays fixed while the bar
			// shrinks from the right.
			float width = (timer / maxTime) * 20.96f;
			float xdiff = -((20.96f - width) / 2);
			panel_time_line.GetComponent<RectTransform>().localPosition = new Vector3(-0.3f + xdiff, -4.57f, 0);
       		panel_time_line.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 0.75f);
			
			starTimer += Time.deltaTime;
			// More than half the time left gives 3 stars, a quarter to half gives 2, a quarter or
			// less gives 1.
			starCount = 3;
			if (timer <= (maxTime * 0.25)) { starCount = 1; panel_time_star1.SetActive(true); panel_time_star2.SetActive(false); panel_time_star3.SetActive(false); }
			if (timer <= (maxTime * 0.5) && timer >= (maxTime * 0.25)) { starCount = 2; panel_time_star1.SetActive(true); panel_time_star2.SetActive(true); panel_time_star3.SetActive(false);}
			if (timer > (maxTime * 0.5)) { starCount = 3; panel_time_star1.SetActive(true); panel_time_star2.SetActive(true); panel_time_star3.SetActive(true);}
			// Just before a star is lost (50 to 53 percent, or 25 to 28 percent, of the time left)
			// that star blinks with the starTimer cycle.
			if (timer >= (maxTime * 0.5) && timer <= (maxTime * 0.53)) { panel_time_star3.SetActive(starTimer>0.2f?true:false);}
			if (timer >= (maxTime * 0.25) && timer <= (maxTime * 0.28)) { panel_time_star2.SetActive(starTimer>0.2f?true:false);}
			if (starTimer > 0.4f) { starTimer = 0; }
		}
		ballsLabel.text = ballNumber.ToString()+" / "+possible.ToString();
		// The table turns 5 degrees per second about Z when rotation is enabled.
		if(status!="setup" && rotateTable)
			table.transform.Rotate(new Vector3(0,0,Time.deltaTime*5));
	}
	
	public void toggleSound()
	{
		
	}
	
	public void SetMapXY(int x, int y, int value)
	{
		map[x, y] = value;
	}
	
	/// <summary>
	/// data[i] goes to column i of row y, so each literal array in setLevelData reads left to right
	/// as one board row.
	/// </summary>
	public void SetMapRow(int y, int[] data)
	{
		for (int i = 0; i < data.Length;i++)
			map[i, y] = data[i];
	}
	
	/// <summary>
	/// Resets the map to zeros and allocates maxsize squared slots for tiles and balls, then sets
	/// the centring offsets from the size and spacing.
	/// </summary>
	public void setLevel(int x, int y, float tileSize)
	{
		_xsize = x;
		_ysize = y;
		this.tileSize = tileSize;
		map = new int[maxsize, maxsize];
		objects = new GameObject[maxsize*maxsize];
		balls = new GameObject[maxsize*maxsize];
		for (int i = 0; i < maxsize;i++)
		{
			for (int j = 0; j < maxsize;j++)
			{
				map[i,j] = 0;
				objects[i] = null;
				balls[i] = null;
			}
		}
		
		_xoffset = -(_xsize*this.tileSize/2) + (this.tileSize/2);
		_yoffset = -(_ysize*this.tileSize/2) + (this.tileSize/2);
		
		
	}
	
	/// <summary>
	/// A null ball leaves the selection and status unchanged.
	/// </summary>
	public void selectedCallBack(Ball ball)
	{
		Debug.Log("SelectedCallBack");
		if(ball != null)
		{
			selectedBall = ball;
			status = "selectedMoving";
		}
		
	}

	/// <summary>
	/// Accepts a jump only when a ball is selected, status is "selected", the target cell is empty
	/// and the ball's cell holds a ball; every other click sends the ball back.
	/// </summary>
	public void selectedTileCallBack(LevelObject levelObject)
	{
		if(selectedBall != null && status == "selected" && map[levelObject.x,levelObject.y] == 0 && map[selectedBall.x,selectedBall.y] == 1)
		{
			float xdiff = Mathf.Abs(levelObject.x - selectedBall.x);
			float ydiff = Mathf.Abs(levelObject.y - selectedBall.y);
			
			// Integer halfway point. Example: ball at (4,5), tile at (4,3) gives ydiff 2 and
			// yposHalf = 3 + (5 - 3) / 2 = 4.
			xposHalf = levelObject.x + ((selectedBall.x - levelObject.x)/2);
			yposHalf = levelObject.y + ((selectedBall.y - levelObject.y)/2);
			
			Debug.Log("tile x:"+levelObject.x+ " y:"+levelObject.y);
			Debug.Log("ball x:"+selectedBall.x+ " y:"+selectedBall.y);
			Debug.Log("xdiff:"+xdiff+" ydiff:"+ydiff);
			Debug.Log("xh:"+xposHalf+" yh:"+yposHalf+" map at half:"+map[xposHalf, yposHalf]);
			
			// Exactly two cells along one axis; diagonal or longer jumps are refused.
			if (xdiff == 2 && ydiff == 0 || xdiff == 0 && ydiff == 2)
			{
				// The jumped cell must hold a ball; a 0 hole or a 2 cell cancels the move.
				if (map[xposHalf, yposHalf] == 1) 
				{
					// Clears the jumped cell on the map now, while its ball object is deleted
					// later by removeBall using xposHalf and yposHalf.
					map[xposHalf, yposHalf] = 0;
					status="selectedMoving2";
					selectedTile = levelObject;
					
					selectedBall.targetPos = new Vector3(selectedTile.go.transform.localPosition.x, selectedTile.go.transform.localPosition.y, selectedBall.gameObject.transform.localPosition.z);
					selectedBall.status = "move";
					
					// Moves the ball value to the target and empties the start cell before the
					// ball's own coordinates change, since they index the start cell.
					map[levelObject.x, levelObject.y] = map[selectedBall.x, selectedBall.y];
					map[selectedBall.x, selectedBall.y] = 0;
		
					selectedBall.x = levelObject.x;
				    selectedBall.y = levelObject.y;
					
					// Clearing the selection stops selectCancelCallBack from pulling the moved
					// ball back.
					selectedBall = null;
	
				} else
				{
					selectCancelCallBack();
				}
			} else
			{
				selectCancelCallBack();
			}
		} else
		{
			selectCancelCallBack();
		}
	}

	/// <summary>
	/// Destroys the ball object at the last jump's midpoint, lowers ballNumber and recounts moves,
	/// which may end the level.
	/// </summary>
	public void removeBall()
	{
		for (int i = 0; i < ballCounter; i ++)
		{
			if (balls[i] != null)
			{
				Ball ball = balls[i].gameObject.GetComponent<Ball>();
				if (ball.x == xposHalf && ball.y == yposHalf)
				{
					Destroy(balls[i].gameObject);
					balls[i] = null;
					ballNumber--;
				}
			}
		}
		
		checkPositions2();
	}

	public void selectCancelCallBack()
	{
		if(selectedBall != null)
		{
			status = "selectBallCancel";
			selectedBall.targetPos = new Vector3(selectedBall.originalPos.x, selectedBall.originalPos.y, selectedBall.originalPos.z);
			selectedBall.status = "move";
			
			selectedBall = null;
		}
	}

	/// <summary>
	/// Counts legal jumps from every live ball, colours each ball with okMaterial if it has a jump
	/// and noMaterial if not, then ends the level when no jump is left.
	/// </summary>
	public void checkPositions2()
	{
		possible = 0;
		int x,y;
		bool posibleBall;
		for(int i=0; i< ballCounter; i++)
		{
			if(balls[i]!=null)
			{
				posibleBall = false;
				Ball ball = balls[i].GetComponent<Ball>();
				x = ball.x;
				y = ball.y;
				
				if (map[x,y] == 1)
				{
					// Requires the neighbour to hold a ball and the cell beyond to be an empty
					// hole; a 2 cell satisfies neither, so off-board cells block jumps.
					if (x >= 2 && map[x - 1,y] == 1 && map[x - 2,y] == 0) { possible ++; posibleBall = true;}
					// x < _xsize - 2 keeps x + 2 inside the board; e.g. for 9 columns x may be at
					// most 6.
					if (x < _xsize - 2 && map[x + 1,y] == 1 && map[x + 2,y] == 0) { possible ++; posibleBall = true;}
					if (y >= 2 && map[x,y - 1] == 1 && map[x,y - 2] == 0) { possible ++; posibleBall = true;}
					if (y < _ysize - 2 && map[x,y + 1] == 1 && map[x,y + 2] == 0) { possible ++; posibleBall = true;}
				}
			
				balls[i].GetComponent<Renderer>().material = posibleBall ? okMaterial : noMaterial;
			
			}
		}
		
		// No jumps with two or more balls left is a loss; no jumps with exactly one ball is a win,
		// and zero balls triggers neither.
		if (possible == 0 && ballNumber > 1) 
		{
			
			
			AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_endGame);
			timerenable = false;
			menuLooseGame();
			
			status = "loose";
		}

		if (possible == 0 && ballNumber == 1)
		{
			
			
			AudioManager.getInstance().playSfx (AudioManager.getInstance().audio_winGame);
			timerenable = false;
			// Saves the star count from the last Update frame before the win panel reads it.
			gameToolsLib.setLevelStars(level, starCount);
			status = "win";
			menuWinGame();
			
		}
	}
	
	
	/// <summary>
	/// Counts the same jumps as checkPositions2 by scanning the map instead of the ball list, and
	/// only logs the total; it changes no materials or state beyond possible.
	/// </summary>
	public void  checkPositions()
	{
		possible = 0;
		for (int y = 0; y < _ysize; y++)
		{
			for (int x = 0; x < _xsize; x++)
			{
				if (map[x,y] == 1)
				{
					if (x >= 2 && map[x - 1,y] == 1 && map[x - 2,y] == 0) possible ++;
					if (x < _xsize - 2 && map[x + 1,y] == 1 && map[x + 2,y] == 0) possible ++;
					if (y >= 2 && map[x,y - 1] == 1 && map[x,y - 2] == 0) possible ++;
					if (y < _ysize - 2 && map[x,y + 1] == 1 && map[x,y + 2] == 0) possible ++;
				}
			}
		}
		Debug.Log("Possible:"+possible);
		
	}

	
	/// <summary>
	/// Creates a tile for every 0 or 1 cell and a ball for every 1 cell, filling objects and balls
	/// and resetting the counters.
	/// </summary>
	public void instantiateObjects()
	{
		status = "selectedMovingDown";
		int number;
		number = 0;
		ballCounter = 0;
		ballNumber = 0;
		
		starTimer = 0;
		float xpos = 0;
		float ypos = 0;
		float zpos = 0;
		
		GameObject go;
		
		for (int y = 0; y < _ysize;y++)
		{
			for (int x = 0; x < _xsize;x++)
			{
				// Cells with value 2 get no tile, so the board outline follows the layout.
				if (map[x,y] == 1 || map[x,y] == 0)
				{
					xpos = x*tileSize+_xoffset;
					ypos = y*tileSize+_yoffset;
					
					go = (GameObject)Instantiate (tile1);
					go.transform.parent = table.transform;
					go.transform.localPosition = new Vector3(xpos, ypos, _hole_z);
	                go.AddComponent<LevelObject>();
					objects[number] = go;
					LevelObject tile = go.GetComponent<LevelObject>();
					tile.go = go;
					tile.x = x;
					tile.y = y;
					tile.setGameManager(this);
					
					if (map[x,y] == 1)
					{
						// The integer overload of Random.Range excludes the maximum, so each ball
						// starts 3 to 9 units above its hole and falls to _ball_y through its
						// "move" status.
						zpos = Random.Range(3,10);
						
						go = (GameObject)Instantiate (ball);
						go.transform.parent = table.transform;
						go.transform.localPosition = new Vector3(xpos, ypos, _ball_y+zpos);
		                go.AddComponent<Ball>();
						Ball ballscript = go.GetComponent<Ball>();
						
						ballscript.targetPos = new Vector3(xpos, ypos, _ball_y);
						// originalPos is where selectCancelCallBack returns the ball when a move
						// is refused.
						ballscript.originalPos = new Vector3(xpos, ypos, _ball_y);
						ballscript.status = "move";
						ballscript.x = x;
						ballscript.y = y;
						ballscript.setGameManager(this);
						// ballCounter is the next free slot; removed balls later leave null slots
						// but are never reused during the level.
						balls[ballCounter] = go;
						ballCounter ++;
						ballNumber++;
					}
					number++;
				}
			}
		}
		
	}

}
