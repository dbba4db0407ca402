using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Spawns one credit item per line, scrolls them upward, and loops back to the first line once
/// every item has left the screen.
/// </summary>
public class BCreditTextScroll : BUICallback
{
	enum CreditItem
	{
		None,
		Heading1,
		Heading2,
		Normal,
		GameImage,
		DevImage,
		CNImage,
	}

	public const float baseScreenResolution = 712f;

	/// <summary>
	/// Enables or disables scrolling of text.
	/// </summary>
	/// <value><c>true</c> if allow scrolling; otherwise, <c>false</c>.</value>
	public bool AllowScrolling { get; set; }

	public float ScrollSpeed = 1f;
	private LinkedList<GameObject> toScroll = new LinkedList<GameObject>();

	// Prefabs for each type of text.
	// Actual transforms will only care that each one has a RectTransform and a Text component
	public GameObject Header1Prefab;
	public GameObject Header2Prefab;
	public GameObject NormalTextPrefab;

	// Prefabs for the logos
	public GameObject GameLogoPrefab;
	public GameObject DevLogosPrefab;
	public GameObject CNLogoPrefab;

	// For transitioning out to titlescreen, same as tutorial callback
	public BLoadingScreen LoadingScreen;

	//The ordered lines of the credits
	private LinkedList<string> lines;
	//The current line that is being processed
	private LinkedListNode<string> currentLine;
	//The last item made so that the spacing can be added for the next item
	private CreditItem itemAboveNewest = CreditItem.None;
	//whether or not the user has exited the credits
	private bool didLeave = false;



	void Start ()
	{
		// Throws in Start if the asset is missing, because the failed cast yields null.
		TextAsset creditTextFile = Resources.Load("Prefabs/UI/credits") as TextAsset;
		//split the file text into lines
		string[] splitLines = creditTextFile.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		// Split only on newline, so a CRLF file leaves a trailing carriage return in each value; empty
		// lines, such as the one after a final newline, are dropped.
		lines = new LinkedList<string>(splitLines);
		//Set the current line to the first line
		currentLine = lines.First;
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoToTitle();
		}
		if(AllowScrolling)
		{
			// A new line is spawned only after the lowest item has risen above the bottom bound,
			// one line per frame at most.
			if(toScroll.Count == 0 || toScroll.Last.Value.transform.localPosition.y > -halfScreenHeight)
			{
				if(currentLine != null)
				{
					convertLine(currentLine.Value);
					currentLine = currentLine.Next;
				}
			}
			foreach(GameObject go in toScroll)
			{
				// Speed is scaled by screen height over 712, so at 1424 pixels high the items move
				// twice as fast in world units.
				go.transform.position += Vector3.up * Time.deltaTime * (ScrollSpeed * ((float)Screen.height / baseScreenResolution));
			}
		}
		//If there is something to scroll, check to see if the head of the scroll
		//has left the screen, and remove it if so.
		if(toScroll.Count > 0)
		{
			GameObject head = toScroll.First.Value;
			float localY = head.transform.localPosition.y;
			RectTransform rt = head.GetComponent<RectTransform>();
			// An item is removed once its bottom edge is past the top bound, not just its centre.
			if(localY - rt.rect.height/2f > halfScreenHeight)
			{
				toScroll.RemoveFirst();
				Destroy(head.gameObject);
				//if we got through the credits, go back to the beginning
				if(toScroll.Count == 0)
					currentLine = lines.First;
				
			}
		}
	}

	/// <summary>
	/// Returns the gap placed between the previous item and the new one; only the item above
	/// decides it, except after Heading1 and Normal.
	/// </summary>
	float getSpacingForPair(CreditItem _above, CreditItem _below)
	{
		if(_above == CreditItem.None)
		{
			return 0;
		}
		if(_above == CreditItem.Heading1)
		{
			//If the item below can come pretty close to the Heading1
			if(_below == CreditItem.DevImage)
				return 50;
			//default space below heading 1
			return 100;
		}
		if(_above == CreditItem.GameImage)
		{
			return 500;
		}
		if(_above == CreditItem.DevImage)
		{
			return 400;
		}
		if(_above == CreditItem.CNImage)
		{
			return 300;
		}
		if(_above == CreditItem.Heading2)
		{
			return 30;
		}
		if(_above == CreditItem.Normal)
		{
			if(_below == CreditItem.Heading1)
				return 150;
			if(_below == CreditItem.Heading2)
				return 70;
			//Spacing between normal text
			return 20;
		}
		//Default, this should not happen
		return 0;
	}

	//Converts a line of string token list to credit Prefabs and spawns them
	void convertLine(string _line)
	{
		//Split by tab
		string[] split = _line.Split(new char[] { '\t' });

		//get the tag and the value
		string tag = split[0];
		// Throws on a non-empty line without a tab.
		string value = split[1];

		GameObject newItem = null;
		// Kept before the branches overwrite itemAboveNewest, so spacing uses the real pair.
		CreditItem prev = itemAboveNewest;
		//If the tag contains 'image', spawn it as an image
		if(tag.Contains("_image"))
		{
			//Check for image type
			if(tag.Contains("_game"))
			{
				newItem = Instantiate(GameLogoPrefab);
				itemAboveNewest = CreditItem.GameImage;
			}
			else if(tag.Contains("_dev"))
			{
				newItem = Instantiate(DevLogosPrefab);
				itemAboveNewest = CreditItem.DevImage;
			}
			else if(tag.Contains("_cn"))
			{
				newItem = Instantiate(CNLogoPrefab);
				itemAboveNewest = CreditItem.CNImage;
			}
			//Nothing to assign, since already spawned in
		}
		else
		{
			//Check for prefab type
			if(tag.Contains("_h1"))
			{
				newItem = Instantiate(Header1Prefab);
				itemAboveNewest = CreditItem.Heading1;
			}
			else if(tag.Contains("_h2"))
			{
				newItem = Instantiate(Header2Prefab);
				itemAboveNewest = CreditItem.Heading2;
			}
			else //normal
			{
				newItem = Instantiate(NormalTextPrefab);
				itemAboveNewest = CreditItem.Normal;
			}
			//Assign the value to the text
			Text text = newItem.GetComponent<Text>();
			text.text = value;
		}
		
		float spacing = getSpacingForPair(prev, itemAboveNewest);
		RectTransform rt = newItem.GetComponent<RectTransform>();
		float origin = -halfScreenHeight;
		Vector3 lowestPos = toScroll.Count == 0 ? 
			new Vector3(0,origin) : //if its the first item, use the origin point
			toScroll.Last.Value.transform.localPosition; //other wise use the lowest point

		// Only the new item's half height is subtracted, not the item above's, so spacing also
		// absorbs that item's lower half.
		newItem.transform.position = new Vector3(0,lowestPos.y - rt.rect.height/2 - spacing, lowestPos.z);
		// Parented with worldPositionStays false, so the position set above is kept as the local
		// position.
		rt.SetParent(transform, false);
		//Add to the end of the linkedList
		toScroll.AddLast(newItem);
	}

	/// <summary>
	/// Return half of the screen height aka the upper bounds of the camera
	/// </summary>
	static float halfScreenHeight
	{ 
		get{ 
			try{
				Vector2 natRes = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>().NativeResolution;
				return (int)natRes.y/2f;
			}
			catch
			{
				//use default if not the main camera
				return 1152f;
			}
		}
	}

	public void GoToTitle()
	{
		// Escape can fire every frame, so this guard starts the exit coroutine only once.
		if(!didLeave)
		{
			didLeave = true;
			StartCoroutine(bringCurtainsInAndGotoTitle());
		}
	}

	//Play details and stuff before gotoing title
	IEnumerator bringCurtainsInAndGotoTitle()
	{
		LoadingScreen.gameObject.SetActive(true);

		BAudioManager.Instance.StopMusic(1f);

		yield return StartCoroutine(LoadingScreen.CloseCurtains());

		// Runs only after the curtains close, so the unload happens behind the loading screen.
		Resources.UnloadUnusedAssets();

		SceneManager.LoadScene("Title");
	}

}
