/*
 * Runs the player's actions one at a time by queuing target-getter callbacks and resolving each
 * one in Update into a move or a block break. A move updates the world at once and then animates
 * the jump. When the jump ends, it may start an elevator ride or engage a door or portal above the
 * landing block. Entering a portal starts a long coroutine that drops the old world away, rebuilds
 * the next one and carries a copy of the player there on a crane. The currentAction field acts as
 * a lock: Update dequeues only while it is null, and completion callbacks set it back to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BInputManager : MonoBehaviour
{
	/// <summary>
	/// At most one input may wait behind the running action, and further inputs in the same
	/// direction are dropped.
	/// </summary>
	private const int AllowedQueueCount = 1;

	public AudioClip DoorUnlock;
	public AudioClip DoorOpen;
	public AudioClip DoorClose;
	public AudioClip CraneButton;
	public AudioClip CraneEnter;
	public AudioClip CraneClamp;
	public AudioClip CraneRushStart;
	public AudioClip CraneRushLoop;
	public AudioClip CraneRushEnd;
	public AudioClip CraneExit;

	public GameObject SpinnerPrefab;
	public GameObject CraneObject;
	public GameObject SpeedLinesObject;

	/// <summary>
	/// Raised with the block the player is about to move onto. An elevator ride raises it twice:
	/// first with the target block and then, on arrival, with the player's own block.
	/// </summary>
	public delegate void OnBeforePlayerMoved(Block _target);
	public static event OnBeforePlayerMoved HandleBeforePlayerMoved;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened instance.
	/// </summary>
	public static BInputManager Instance { get; private set; }

	/// <summary>
	/// Created in Start; Update and AddInputToQueue both use it directly.
	/// </summary>
	private Queue<Player.BlockGetter> inputQueue;
	/// <summary>
	/// Non-null while an action is being played out. It is cleared by onInputActionComplete or by
	/// the elevator's end callback.
	/// </summary>
	private Player.BlockGetter currentAction;
	/// <summary>
	/// Horizontal sign of the last input's target relative to the player. It starts at 0, so the
	/// first non-zero direction counts as a change.
	/// </summary>
	private int previousDirection;

	/// <summary>
	/// Door used to enter the special room from the main world; it is cleared once the player
	/// leaves its cell.
	/// </summary>
	private DoorBlock doorToSpecial;
	/// <summary>
	/// Exit door inside the special room, assigned from outside through SetDoorInSpecial.
	/// </summary>
	private DoorBlock doorInSpecial;

	/// <summary>
	/// Polled by the world-transition coroutine and cleared by shiftyCraneMovement once loading has
	/// finished.
	/// </summary>
	private bool craneIsShifting;

	// Singleton
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start()
	{
		inputQueue = new Queue<Player.BlockGetter>();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing is dequeued while an action is running. The getter is called here, so the target
		// is looked up against the world as it is now rather than when the input was queued.
		if (inputQueue.Count > 0 && currentAction == null)
		{
			currentAction = inputQueue.Dequeue();

			Block result = currentAction();

			TraversableBlock traversableResult = result as TraversableBlock;
			BreakableBlock breakableResult = result as BreakableBlock;

			// Traversable targets are checked first, so the move branch wins over the break
			// branch.
			if (traversableResult != null)
			{
				doMove(traversableResult);
			}
			else if (breakableResult != null)
			{
				doBreak(breakableResult);
			}
		}
	}

	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Ignored entirely during an elevator ride. The getter is called once here only to read a
	/// direction and called again when the entry is dequeued.
	/// </summary>
	public void AddInputToQueue(Player.BlockGetter _getter)
	{
		if (Player.InElevator)
		{
			return;
		}

		// For example, a target at x 3 with the player at x 2 gives 1, and a target in the
		// player's own column gives 0.
		int dir = _getter().x - Player.PlayerBlock.x;

		// A change of direction drops any queued input and tries to interrupt a block break in
		// progress, so the new direction takes over. Repeated input in the same direction is
		// bounded by the count check below.
		if (previousDirection != dir)
		{
			ClearQueue();
			previousDirection = dir;

			BBlockBreak breaking = Player.PlayerBlock.PlayerGameObject.GetComponent<BBlockBreak>();

			if (breaking)
			{
				breaking.AttemptInterrupt();
			}
		}
		
		if (inputQueue.Count >= AllowedQueueCount)
		{
			return;
		}

		inputQueue.Enqueue(_getter);
	}

	public void ClearQueue()
	{
		inputQueue.Clear();
	}

	public void SetDoorInSpecial(DoorBlock _door)
	{
		doorInSpecial = _door;
	}

	/// <summary>
	/// Shows or hides the mesh of the door that led into the special room, if that door is still
	/// remembered.
	/// </summary>
	public void SetDoorToSpecialVisible(bool _visible)
	{
		if (doorToSpecial != null)
		{
			doorToSpecial.TransformHandle.GetComponent<MeshRenderer>().enabled = _visible;
		}
	}

	/// <summary>
	/// Only a negative direction flips the sprite to face left; 0 and positive values leave it
	/// unflipped.
	/// </summary>
	private static void faceInputDirection(int _dir)
	{
		tk2dSprite playerSprite = Player.PlayerBlock.PlayerGameObject.GetComponent<tk2dSprite>();
		playerSprite.FlipX = (_dir < 0);
	}

	/// <summary>
	/// Idle plays only while play is allowed. The lock is released either way so Update can take
	/// the next queued input.
	/// </summary>
	private void onInputActionComplete()
	{
		if (BGameStateManager.PlayerAllowedToPlay)
		{
			Player.PlayerBlock.PlayerAnimator.Play("Idle");
		}

		currentAction = null;
	}

	/// <summary>
	/// Drops the object by ten block heights over half a second, moving the old world out of view.
	/// </summary>
	private static void moveGODown(GameObject _go)
	{
		iTween.MoveBy(_go, iTween.Hash("y", (-GameplayCameraSettings.BlockSize * 10), "time", 0.5f, "easeType", iTween.EaseType.easeInCubic));
	}

	// This is such a doosy that it's time for it to own its own method
	// Leaving some extra comments for anyone who has to come in and revise this.
	// You might want to reconsider coming here if you're faint of heart. It does not have happy endings
	private IEnumerator clearCurrentWorldAndCreateNewWorld(GameObject _portalHandle)
	{
		// The Transition state and the cleared queue keep the player from acting during the
		// sequence. The recentering enumerator is driven by this component's StartCoroutine, not
		// by the follow component that is being destroyed.
		BGameStateManager.CurrentGameState = GameState.Transition;
		ClearQueue();
		
		BCameraCreepAndFollow camFollow = Camera.main.GetComponent<BCameraCreepAndFollow>();
		Destroy(camFollow);
		StartCoroutine(camFollow.RecenterCamera(0.5f));

		// =============================================================================================
		// Initial portal spin
		// =============================================================================================
		GameObject spinnerInstance = Instantiate(SpinnerPrefab);
		// The wait is 0.1 seconds plus the spinner's SpinTime before the crane appears.
		BSpinner spinnerScript = spinnerInstance.GetComponent<BSpinner>();
		BAudioManager.Instance.StopMusic(0.0f);
		StartCoroutine(spinnerScript.SpinAndDecide());
		
		yield return new WaitForSeconds(0.1f);
		
		yield return new WaitForSeconds(spinnerScript.SpinTime);
		

		
		// =============================================================================================
		// Crane grabs player, pulls him up, stops at a random spot
		// =============================================================================================
		
		// Create dummy player to move around
		GameObject dummyPlayer = Instantiate(Player.PlayerBlock.TransformHandle.gameObject);

		// A visual copy stands in for the player so that the real player can be hidden and later
		// destroyed. The copy's physics, jump and trail components are removed, and its renderers
		// move to the PortalLines layer.
		Vector3 pos = dummyPlayer.transform.position;
		pos.z = -290.0f;
		dummyPlayer.transform.position = pos;

		Player.PlayerBlock.SetActive(false);
		
		Renderer[] rens = dummyPlayer.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer ren in rens)
		{
			ren.sortingLayerName = "PortalLines";
			ren.sortingOrder = 1;
		}

		Destroy(dummyPlayer.GetComponent<Collider2D>());
		Destroy(dummyPlayer.GetComponent<Rigidbody2D>());
		Destroy(dummyPlayer.GetComponent<BJumpMotion>());
		Destroy(dummyPlayer.GetComponent<BTrailController>());

		// Bring in the crane
		GameObject crane = CraneObject;
		crane.SetActive(true);
		// The crane's resting local position is kept so it can be restored after it exits.
		Vector3 craneInitialPos = crane.transform.localPosition;
		iTween.MoveTo(crane, iTween.Hash("x", dummyPlayer.transform.position.x, "y", dummyPlayer.transform.position.y, "time", 0.7f, "easeType", iTween.EaseType.easeOutCubic));
		
		BAudioManager.Instance.CreateAndPlayAudio(CraneEnter, false);
		
		yield return new WaitForSeconds(0.7f);

		BAudioManager.Instance.CreateAndPlayAudio(CraneClamp, false);

		Animator craneAnimator = crane.GetComponent<Animator>();
		craneAnimator.SetTrigger("ClampTrigger");
		
		yield return new WaitForSeconds(0.3f);
		
		// Move blocks 10 rows down
		for (int x = -4; x <= 4; ++x)
		{
			// The window is 9 columns by 15 rows around the player, from 4 rows below to 10 above;
			// a player at row 100 covers rows 96 to 110. The long cast keeps the sum signed before
			// it is converted back to uint.
			for (int y = -4; y <= 10; ++y)
			{
				int blockX = Player.PlayerBlock.x + x;
				uint blockY = (uint)((long)Player.PlayerBlock.y + y);

				Block block = World.Instance[blockX, blockY];

				if (block != null
				    && block != Player.PlayerBlock
				    && block.TransformHandle)
				{
					BPickup pickup = block.TransformHandle.gameObject.GetComponent<BPickup>();

					if (pickup)
						pickup.StopBobAnimation();

					moveGODown(block.TransformHandle.gameObject);
				}
			}
		}

		// Projectile hazards and the portal are dropped along with the blocks.
		BProjectileHazard[] hazards = FindObjectsOfType<BProjectileHazard>();

		foreach (BProjectileHazard hazard in hazards)
		{
			moveGODown(hazard.transform.gameObject);
		}
		
		moveGODown(_portalHandle);

		BAudioManager.Instance.CreateAndPlayAudio(CraneRushStart, false);

		yield return new WaitForSeconds(0.25f);

		// The looping rush sound is kept so its AudioSource can be destroyed on arrival.
		AudioSource craneRushLoopAS = BAudioManager.Instance.CreateAndPlayAudio(CraneRushLoop, true);

		BHazardSpawner[] spawnersInWorld = FindObjectsOfType<BHazardSpawner>();

		foreach (BHazardSpawner spawner in spawnersInWorld)
		{
			spawner.StopHazardAndCleanUp(0.0f);
		}

		// Transparently display effects sprite
		GameObject lines = SpeedLinesObject;
		// The speed lines fade in over 0.3 seconds; at 0.15 seconds the alpha is 0.5. The loop can
		// exit before reaching 1, so the colour is then set fully opaque.
		lines.SetActive(true);
		tk2dSprite linesSprite = lines.GetComponent<tk2dSprite>();
		Color opaque = new Color(linesSprite.color.r, linesSprite.color.g, linesSprite.color.b, 1.0f);
		Color transparent = new Color(opaque.r, opaque.g, opaque.b, 0.0f);

		float time = 0.0f;

		while (time < 0.3f)
		{
			linesSprite.color = Color.Lerp(transparent, opaque, time / 0.3f);
			yield return null;
			time += Time.deltaTime;
		}

		linesSprite.color = opaque;

		// Detroy world (RENDERING)
		GameObject renderThing = FindObjectOfType<BWorldRenderer>().gameObject;
		// Only the renderer component is removed, and a new one is later added to the same object.
		// The yielded frame lets the destruction take effect before the world is torn down.
		Destroy(renderThing.GetComponent<BWorldRenderer>());
		yield return null;
			
		// Detroy player
		Destroy(Player.PlayerBlock.PlayerGameObject);
	
		// Detroy world
		World.Instance.DestroyWorld();
	
		// Distroy background
		Camera.main.GetComponent<BBackgroundPicker>().DestroyCurrentBackground();

		// Fill cache
		yield return StartCoroutine(PrefabCache.FillCache());
		
		// ==========================================================================
		// Crane takes player to next world
		// ==========================================================================
		crane.transform.SetParent(dummyPlayer.transform, true);
		
		// Set next cam target & move camera
		yield return null;

		// The camera moves to x 0 at the world y of a row above the player, keeping its z. With an
		// aspect of 0.5625 the offset is 3 rows, so row 100 gives row 103. A wider aspect shrinks
		// the offset, and the uint cast truncates the result.
		Vector3 oldPos = Camera.main.transform.position;
		Camera.main.transform.position = Vector3.zero + Block.BlockSpaceToWorldSpace(0, (uint)(Player.PlayerBlock.y + 3.0f * ((9.0f / 16.0f) / Camera.main.aspect))).y * Vector3.up + Camera.main.transform.position.z * Vector3.forward;
		Vector3 delta = oldPos - Camera.main.transform.position;

		// The copy is shifted by the same delta, so it keeps its place on screen while the camera
		// jumps.
		dummyPlayer.transform.position -= delta;

		// The new world starts at the highest row reached plus the generator's origin offset. The
		// copy is carried to the row above it.
		uint targetY = ScoreManager.HighestRow + ChunkGenerator.OriginYOffset;
		Vector3 dest = PlayerBlock.PlayerToWorldSpace(0, targetY + 1);

		craneIsShifting = true;
		// A swing time of 3 seconds gives two 1.5-second halves, repeated while loading continues.
		StartCoroutine(shiftyCraneMovement(dest, dummyPlayer, 3.0f));
		
		BDifficultyManager.Instance.IncreaseBaseDifficulty();
		// This works out to ScoreManager.HighestRow.
		ChunkGenerator.SemanticZeroPoint = targetY - ChunkGenerator.OriginYOffset;

		// The new renderer is only published as BWorldRenderer.Instance at the end of the
		// sequence.
		BWorldRenderer instance = renderThing.AddComponent<BWorldRenderer>();

		// Waits for the crane to finish swinging and for the new player's visual to exist.
		while (craneIsShifting)
		{
			yield return null;
		}

		while (Player.PlayerBlock.TransformHandle == null)
		{
			yield return null;
		}

		// Delete the dummy audio listener (so no trailing audio clips)
		Destroy(dummyPlayer.GetComponent<AudioListener>());

		// Give new world to everyone
		for (int x = -4; x <= 4; ++x) 
		{
			// The same 9 by 15 window, now around column 0 at the new base row. Missing visuals
			// are created, and each block drops in from ten blocks above; iTween then calls
			// StartBobAnimation on the block's object.
			for (int y = -4; y <= 10; ++y)
			{
				int blockX = x;
				uint blockY = (uint)((long)targetY + y);

				Block block = World.Instance[blockX, blockY];

				if (block != null
					&& block != Player.PlayerBlock)
				{
					if (block.TransformHandle == null)
					{
						block.CreateVisual(false);
					}

					BPickup pickup = block.TransformHandle.gameObject.GetComponent<BPickup>();
					if (pickup) pickup.StopBobAnimation();

					iTween.MoveFrom(block.TransformHandle.gameObject, iTween.Hash(	"y", block.TransformHandle.position.y + (GameplayCameraSettings.BlockSize * 10), 
					                                                              	"time", 0.5f, 
					                                                              	"easeType", iTween.EaseType.easeOutCubic, 
																					"oncomplete", "StartBobAnimation",
																					"oncompletetarget", block.TransformHandle.gameObject));
				}
			}
		}

		// The new player faces the same way as the carried copy.
		Player.PlayerBlock.PlayerGameObject.GetComponent<tk2dSprite>().FlipX = dummyPlayer.GetComponent<tk2dSprite>().FlipX;

		BAudioManager.Instance.CreateAndPlayAudio(CraneRushEnd, false);
		// Destroying the AudioSource component stops the looping rush sound.
		Destroy(craneRushLoopAS);

		// Fade out effects sprite
		time = 0.0f;

		// The speed lines fade out over 0.3 seconds, mirroring the fade-in, and end fully
		// transparent and inactive.
		while (time < 0.3f)
		{
			linesSprite.color = Color.Lerp(opaque, transparent, time / 0.3f);
			yield return null;
			time += Time.deltaTime;
		}

		linesSprite.color = transparent;
		lines.SetActive(false);

		// The crane is reparented to the camera before the copy it hangs from is destroyed.
		crane.transform.SetParent(Camera.main.transform, true);
		Destroy(dummyPlayer);

		// ================================================
		// Unclamp
		// ================================================
		yield return new WaitForSeconds(0.25f);

		// Unclamping is followed by an exit. The crane's world position is read, it snaps back to
		// its resting local position, and MoveFrom animates it from the old spot to rest over 1
		// second. After that it is hidden and reset.
		BAudioManager.Instance.CreateAndPlayAudio(CraneClamp, false);

		craneAnimator.SetTrigger("UnclampTrigger");
		yield return new WaitForSeconds(0.3f);

		Vector3 curCranePos = crane.transform.position;
		yield return null;

		crane.transform.localPosition = craneInitialPos;

		BAudioManager.Instance.CreateAndPlayAudio(CraneExit, false);

		iTween.MoveFrom(crane, iTween.Hash(	"x", curCranePos.x, "y", curCranePos.y, 
											"time", 1.0f, "easeType", iTween.EaseType.easeInBack));

		yield return new WaitForSeconds(1.0f);

		crane.SetActive(false);
		crane.transform.localPosition = craneInitialPos;
		
		// Spawners stopped during the drop resume in the new world.
		foreach (BHazardSpawner spawner in FindObjectsOfType<BHazardSpawner>())
		{
			spawner.RestartSpawning();
		}

		// Make sure the world renderer destruction is finished
		yield return new WaitForSeconds(0.1f);
		
		// Return world render
		BWorldRenderer.Instance = instance;
		// Play resumes only after a further 0.1 seconds, and the progress is saved.
		ScoreManager.MovesDownCount = 0;

		BGameStateManager.CurrentGameState = GameState.Gameplay;

		// SAVE
		SaveLoadManager.Save();
	}

	/// <summary>
	/// Each pass swings to a random offset of ±500 in x and ±200 in y, then back to the
	/// destination, taking half the swing time for each leg. If loading is still running, another
	/// pass starts from the destination; otherwise the flag is cleared.
	/// </summary>
	private IEnumerator shiftyCraneMovement(Vector3 _dest, GameObject _playerAndCrane, float _swingTime)
	{
		int yPos = UnityEngine.Random.value > 0.5f ? 200 : -200;
		int xPos = UnityEngine.Random.value > 0.5f ? 500 : -500;

		iTween.MoveTo(_playerAndCrane, iTween.Hash(	"x", _playerAndCrane.transform.position.x + xPos,
													"y", _playerAndCrane.transform.position.y + yPos,
												  	"time", _swingTime * 0.5f,
												  	"easeType", iTween.EaseType.easeInOutQuad));
		
		yield return new WaitForSeconds(_swingTime * 0.5f);
		
		iTween.MoveTo(_playerAndCrane, iTween.Hash(	"x", _dest.x,
													"y", _dest.y,
													"time", _swingTime*0.5f,
													"easeType", iTween.EaseType.easeInOutQuad));
		
		yield return new WaitForSeconds(_swingTime * 0.5f);

		if (BGameplayLoading.isLoading)
		{
			StartCoroutine(shiftyCraneMovement(_dest, _playerAndCrane, _swingTime));
		}
		else
		{
			craneIsShifting = false;
		}
	}

	/// <summary>
	/// Doors respond only until they are first entered. Inside the special room a door leads out;
	/// outside, it needs a key, which is spent, and leads into the room. Without a key nothing
	/// happens. Both routes clear the queue, enter Transition and fade, and the fade's completion
	/// returns to Gameplay with a closing sound.
	/// </summary>
	private void engageEnterableBlock(EnterableBlock _landedOn)
	{
		// DOOR
		DoorBlock landedOnDoor = _landedOn as DoorBlock;

		if (landedOnDoor != null && !landedOnDoor.HasBeenEntered)
		{
			BSceneManager.CoroutineType onComplete = () =>
			{
				BGameStateManager.CurrentGameState = GameState.Gameplay;

				BAudioManager.Instance.CreateAndPlayAudio(DoorClose, false);
				return null;
			};

			if (World.InSpecial)
			{
				landedOnDoor.HasBeenEntered = true;
				ClearQueue();

				BGameStateManager.CurrentGameState = GameState.Transition;

				BAudioManager.Instance.CreateAndPlayAudio(DoorOpen, false);
				BAudioManager.Instance.StopMusic(0.3f);

				BSceneManager.Instance.StartFade(World.DestroySpecialRoomWorld, onComplete);
			}
			else if (Player.KeyCount > 0)
			{
				// Remembered so its mesh can be toggled and it can be shrunk away once the player
				// walks off it.
				doorToSpecial = landedOnDoor;
				doorToSpecial.TransformHandle.gameObject.tag = "Untagged";

				landedOnDoor.HasBeenEntered = true;
				Player.KeyCount--;
				ClearQueue();

				BGameStateManager.CurrentGameState = GameState.Transition;

				BAudioManager.Instance.CreateAndPlayAudio(DoorUnlock, false);
				BAudioManager.Instance.CreateAndPlayAudio(DoorOpen, false);
				BAudioManager.Instance.StopMusic(0.3f);

				BSceneManager.Instance.StartFade(World.CreateSpecialRoomWorld, onComplete);
			}
		}

		// PORTAL
		PortalBlock landedOnPortal = _landedOn as PortalBlock;
		
		// A portal records survival of the current environment. If the streak check passes, it
		// saves those records, then starts the world transition using the portal's object.
		if (landedOnPortal != null)
		{
			switch (EnvironmentManager.CurrentEnvironment)
			{
			case GameEnvironment.Grass:
				BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedSlimeSlopes, 100.0f);
				BGameCenterManager.GrassSeen = true;
				BGameCenterManager.SurvivedGrass = true;
				break;
			case GameEnvironment.Ice:
				BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedMountFrostbite, 100.0f);
				BGameCenterManager.IceSeen = true;
				BGameCenterManager.SurvivedIce = true;
				break;
			case GameEnvironment.Lava:
				BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedTheFaceMelter, 100.0f);
				BGameCenterManager.LavaSeen = true;
				BGameCenterManager.SurvivedLava = true;
				break;
			case GameEnvironment.Space:
				BGameCenterManager.ReportProgress(GameCenterConstants.AchSurvivedLaserBaseX, 100.0f);
				BGameCenterManager.SpaceSeen = true;
				BGameCenterManager.SurvivedSpace = true;
				break;
			default:
				break;
			}

			if (BGameCenterManager.CheckEnvStreakBools())
			{
				GameCenterSaveLoadManager.Save();
			}

			BAudioManager.Instance.CreateAndPlayAudio(CraneButton, false);

			StartCoroutine(clearCurrentWorldAndCreateNewWorld(landedOnPortal.TransformHandle.gameObject));
		}
	}

	/// <summary>
	/// Runs after the player lands on an elevator. It finds a landing row above, rides the player
	/// and the elevator top there over 1.3 seconds, and releases the action lock only at the end,
	/// or 1.3 seconds after engaging a block above the landing.
	/// </summary>
	private IEnumerator engageElevator()
	{
		// Determine target block
		ElevatorBlock landedOn = World.Instance[Player.PlayerBlock.x, Player.PlayerBlock.y - 1] as ElevatorBlock;
		Block targetBlock = null;

		int currentX = Player.PlayerBlock.x;
		uint currentY = Player.PlayerBlock.y;


		// Find the next suitable Y for us to go to
		uint yOffset = GeneratorValues.MinElevatorTravelDistance;

		// Scans upward from the minimum to the maximum travel distance in the player's column. It
		// stops at the first traversable-based or floating block.
		while (yOffset <= GeneratorValues.MaxElevatorTravelDistance)
		{
			int targetX = currentX;
			uint targetY = currentY + yOffset;

			targetBlock = World.Instance[targetX, targetY];
			if (targetBlock != null && targetBlock.isBase<TraversableBlock>() || targetBlock is FloatingBlock) break;

			targetBlock = null;
			yOffset++;
		}

		// If the scan found nothing, yOffset ends one past the maximum. With a minimum of 5 and a
		// maximum of 8, a block is created at 9 rows up, taking the chunk of any block already
		// there, and the cell above it is emptied for the player.
		if (targetBlock == null)	// Create a block there
		{
			Block behindBlock = World.Instance[currentX, currentY + yOffset];

			targetBlock = new TraversableBlock(currentX, currentY + yOffset);

			if (behindBlock != null)
			{
				targetBlock.ChunkHandle = behindBlock.ChunkHandle;
			}

			World.Instance.AddBlock(targetBlock);
			World.Instance.RemoveBlock(World.Instance[currentX, currentY + yOffset + 1]);

		}

		EnterableBlock aboveTarget = World.Instance[targetBlock.x, targetBlock.y + 1] as EnterableBlock;

		yield return null;

		// This makes AddInputToQueue ignore input until the ride ends.
		Player.InElevator = true;
		ClearQueue();

		GameObject playerGO = Player.PlayerBlock.TransformHandle.gameObject;
		Renderer playerRenderer = playerGO.GetComponent<Renderer>();
		Renderer shieldRend = null;

		GameObject shieldGO = GameObject.FindGameObjectWithTag("Shield");

		// A shield renderer is only used when the player has children and a Shield-tagged object
		// exists. It is kept one sorting order above the player throughout.
		if (playerGO.transform.childCount > 0 && shieldGO != null)
		{
			shieldRend = shieldGO.GetComponent<Renderer>();
		}

		PortalBlock portal = aboveTarget as PortalBlock;
		Vector3 offset = Vector3.zero;

		// A portal above the landing raises the player 25 units, matching the offset doMove uses
		// for portal jumps.
		if (portal != null)
		{
			offset = 25.0f * Vector3.up;
		}

		BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();

		// Move elevator and hop if possible
		GameObject elevator = landedOn.SetImageToBase();
		// The elevator's top image is placed in the cell under the player and is carried to the
		// target cell over the same 1.3 seconds, so it stays beneath the player.
		elevator.transform.position = Block.BlockSpaceToWorldSpace(Player.PlayerBlock.x, Player.PlayerBlock.y - 1);
		
		// The start callback lifts the player into the Effects layer and grows the slime column.
		// The end callback restores sorting and moves the player block in the world, then ends the
		// ride and handles the tutorial step.
		BBlockElevator.SetBlockInMotion(Player.PlayerBlock.TransformHandle,
			new ElevatorPacket(	PlayerBlock.PlayerToWorldSpace(targetBlock.x, targetBlock.y + 1) + offset,
								1.3f, 
			                   	() =>	// On move to start - Jump Lerp Rate + crazy particles/render ordering
			                   	{
										cam.SetToElevatorLerpRate();

										BAudioManager.Instance.PlayElevatorBurstSFX();

										playerRenderer.sortingOrder = 3;
										playerRenderer.sortingLayerName = "Effects";

										if (shieldRend)
										{
											shieldRend.sortingOrder = 4;
											shieldRend.sortingLayerName = "Effects";
										}

										StartCoroutine(growSlime(1.3f, elevator, landedOn.TransformHandle.gameObject));

										if (HandleBeforePlayerMoved != null)
										{
											HandleBeforePlayerMoved(targetBlock);
										}

										BTutorialController.HasSteppedOnFirstElevator |= (BGameStateManager.CurrentGameState == GameState.Tutorial);
			                   	},
								() =>	// On move to end - Remove hop, reset camera lerp rate, set blocks, check on move trigger
			      	      		{
									BCoroutine.WaitAndPerform(cam.SetToDefaultLerpRate, 0.4f);

									playerRenderer.sortingOrder = 0;
									playerRenderer.sortingLayerName = "Player";

									if (shieldRend)
									{
										shieldRend.sortingOrder = 1;
										shieldRend.sortingLayerName = "Player";
									}

									World.Instance.MoveBlockTo(Player.PlayerBlock, targetBlock.x, targetBlock.y + 1, false);
				
									if (aboveTarget == null)
									{
										// Fix for the offset down
										Player.PlayerBlock.UpdateLocationAndTransform(targetBlock.x, targetBlock.y + 1, true);
									}

									if (HandleBeforePlayerMoved != null)
									{
										HandleBeforePlayerMoved(Player.PlayerBlock);
									}

				
									Player.InElevator = false;
									ClearQueue();
				
									// TUTORIAL HOOK
									if (BGameStateManager.CurrentGameState == GameState.Tutorial)
									{
										BTutorialController.HasSteppedOffFirstElevator = true;
										ChunkGenerator.GenerateTutorial = false;

										// SAVE
										SaveLoadManager.Save();

										BGameStateManager.CurrentGameState = GameState.Countdown;
									}

									// Spring into world/done ============
									if (aboveTarget != null)
									{
										if (portal != null)
										{
											portal.DepressButton(0.0f);
										}

										// The lock stays held through this delay, so no queued
										// input runs before the block above is engaged.
										BCoroutine.WaitAndPerform(() => { 
											engageEnterableBlock(aboveTarget);
											currentAction = null;
										}, 1.3f);
									}
									else
									{
										currentAction = null;
									}
			      	      		})
									);

		// Move target (with elevator) to player
		BBlockElevator.SetBlockInMotion(elevator.transform,
			new ElevatorPacket(Block.BlockSpaceToWorldSpace(targetBlock.x, targetBlock.y), 1.3f));

		// Update score
		if (!World.InSpecial)
		{
			// The player has not moved in the world yet. Standing at row 10 with a target at row
			// 15 scores 6 rows over the ride.
			StartCoroutine(updateScore(1.3f, 1 + (targetBlock.y - Player.PlayerBlock.y)));
		}
		
	}
	
	/// <summary>
	/// Acts only on an entered door whose cell matches the cell the player just left. The door
	/// shrinks and shakes, and the caller's field is cleared through the ref.
	/// </summary>
	private void destroyDoorIfPlayerLeftDoorBlock(ref DoorBlock door, int _x, uint _y)
	{
		if (door != null 
		    && door.TransformHandle
		    && door.HasBeenEntered
		    && (door.x == _x && door.y == _y))
		{
			iTween.ScaleTo(door.TransformHandle.gameObject, iTween.Hash("scale", Vector3.zero, 
				"time", 0.75f, "easeType", iTween.EaseType.easeInElastic));

			iTween.ShakeRotation(door.TransformHandle.gameObject, iTween.Hash("z", 10.0f, "time", 0.75f));

			door = null;
		}
	}

	/// <summary>
	/// The target is the block to stand on, so the player ends one row above it: a target at (3,
	/// 10) puts the player at (3, 11). A target in the player's own column completes at once
	/// without moving.
	/// </summary>
	private void doMove(TraversableBlock _targetBlock)
	{
		int oldX = Player.PlayerBlock.x;
		uint oldY = Player.PlayerBlock.y;

		int dir = _targetBlock.x - Player.PlayerBlock.x;

		if (dir == 0)
		{
			onInputActionComplete();

			return;
		}

		if (HandleBeforePlayerMoved != null)
		{
			HandleBeforePlayerMoved(_targetBlock);
		}

		// Determine if landing platform counts
		EnterableBlock blockAboveTarget = World.Instance[_targetBlock.x, _targetBlock.y + 1] as EnterableBlock;
		// Landing on an elevator changes the camera rate, disables the hitbox during the jump, and
		// hands control to engageElevator when the jump ends.
		bool landedOnElevator = World.Instance[_targetBlock.x, _targetBlock.y] is ElevatorBlock;

		// Wonky code, but if you've got a portal above you, push the player forward a little automatically
		PortalBlock portalJump = blockAboveTarget as PortalBlock;
		Vector2 offset = Vector2.zero;
		
		if (portalJump != null)
		{
			offset = 25.0f * Vector2.up;
		}

		BoxCollider2D hitbox = Player.PlayerBlock.PlayerGameObject.GetComponent<BoxCollider2D>();

		// Actually move to the desired spot
		World.Instance.MoveBlockTo(Player.PlayerBlock, _targetBlock.x, _targetBlock.y + 1, false);

		// Death is predicted only when an enterable block sits above the landing and the
		// destination lies off screen. The end callback then stops early.
		Vector3 dest = PlayerBlock.PlayerToWorldSpace(_targetBlock.x, _targetBlock.y + 1);
		bool willBeDead = (blockAboveTarget != null || portalJump != null)
							&& BCameraCreepAndFollow.WillPlayerBeOffScreen(dest);
		BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();

		// Lead the camera in the x direction
 		cam.LeadCamera(dir);
		
		if (landedOnElevator)
		{
			cam.SetToJumpOnElevatorLerpRate();
		}
		else
		{
			// Without an elevator, the camera targets the landing row at the default lerp rate.
			cam.TargetRow = PlayerBlock.PlayerToWorldSpace(0, _targetBlock.y).y;
			cam.SetToDefaultLerpRate();
		}
		
		// The world position was already updated above, so the jump animates toward a state that
		// is in place. The start callback also disables the hitbox for elevator or door landings.
		Player.PlayerBlock.UpdateLocationAndTransform(_targetBlock.x, _targetBlock.y + 1, offset, false,
		                                   // OnMove to START CALLBACK =============
		                                   () =>
		{
			faceInputDirection(dir);

			// Score and move down
			if (!World.InSpecial)
			{
				// The player stood at oldY on the block at oldY - 1. Moving from row 11 to a
				// target at row 12 reports 2, and a drop reports a negative change.
				ScoreManager.OnRowChange((int)_targetBlock.y - ((int)oldY - 1));
			}
			
			// If there's no alt jump time, play the Jump anim,
			// otherwise the special jump anim is played anyway
			if (Player.CurrentJumpMotion.AltJumpTime == 0.0f)
			{
				Player.PlayerBlock.PlayerAnimator.Play("Jump");
			}

			// Float motion uses the woosh sound, and every other motion type uses the default move
			// sound.
			if (Player.CurrentJumpMotion.CharMotionType != MotionType.Float)
			{
				BAudioManager.Instance.PlayRandomDefaultMoveSFX();
			}
			else
			{
				BAudioManager.Instance.PlayRandomWooshMoveSFX();
			}

			// No collider when entering the door
			hitbox.enabled = !(landedOnElevator || blockAboveTarget is DoorBlock);
		},	// ================================ END CALLBACK

		// OnMove to END CALLBACK ===========
		() =>
		{
			if (!BGameStateManager.PlayerAllowedToPlay)
			{
				return;
			}

			// Check if we should die
			if (willBeDead &&
				!Player.PlayerBlock.PlayerGameObject.GetComponent<BInvulnerable>())
			{
				// Should be dead at this point
				return;
			}

			// The hitbox is restored only when the player survives the landing.
			hitbox.enabled = true;

			// COHERENCY -- Destroy door if you left from the door when moving to an elevator
			if (doorToSpecial != null && !World.InSpecial)
			{
				// Only the door field belonging to the current world is checked.
				destroyDoorIfPlayerLeftDoorBlock(ref doorToSpecial, oldX, oldY);
			}
			else if (doorInSpecial != null && World.InSpecial)
			{
				destroyDoorIfPlayerLeftDoorBlock(ref doorInSpecial, oldX, oldY);
			}

			// Start elevator routine
			if (landedOnElevator)
			{
				// The lock stays held. The ride coroutine runs on the world renderer's object, and
				// its end callback releases the lock.
				ClearQueue();
				Player.PlayerBlock.PlayerAnimator.Play("Idle");
				BWorldRenderer.Instance.StartCoroutine(engageElevator());
			}
			else
			{
				onInputActionComplete();

				// Make sure it wasn't the elevator and engage the block
				if (blockAboveTarget != null)
				{
					// The lock was released just before, so the door or portal handler runs with
					// the queue free.
					engageEnterableBlock(blockAboveTarget);
				}
			}
		}); // ========================= END CALLBACK

		if (portalJump != null)
		{
			portalJump.DepressButton(0.2f);
		}

		Player.CurrentTrailController.PlayMoveTrail(dir);
	} // END MOVE
	
	/// <summary>
	/// The break lasts as long as the BreakBlock clip: 12 frames at 24 fps gives 0.5 seconds. The
	/// lock is released when the break completes.
	/// </summary>
	private void doBreak(BreakableBlock _target)
	{
		int dir = _target.x - Player.PlayerBlock.x;

		tk2dSpriteAnimationClip breakBlockClip = Player.PlayerBlock.PlayerAnimator.GetClipByName("BreakBlock");
		float totalTime = breakBlockClip.frames.Length / breakBlockClip.fps;

		BCameraCreepAndFollow cam = Camera.main.GetComponent<BCameraCreepAndFollow>();
		cam.LeadCamera(dir);

		BBlockBreak.SetBlockToBreak(Player.PlayerBlock.TransformHandle,
			new BreakPacket(_target, totalTime, 
			                () =>	// On Break Start
			                {
								faceInputDirection(dir);
								Player.PlayerBlock.PlayerAnimator.Play("BreakBlock");
			                },
							onInputActionComplete));
	}

	/// <summary>
	/// Reports one row at a time. Each step waits half of time divided by rows, so 6 rows over 1.3
	/// seconds take about 0.65 seconds in total.
	/// </summary>
	private IEnumerator updateScore(float _time, uint _blockDelta)
	{
		float timeInterval = _time / _blockDelta;

		for (int i = 0; i < _blockDelta; ++i)
		{
			ScoreManager.OnRowChange(1);
			yield return new WaitForSeconds(timeInterval * 0.5f);
		}
	}

	private IEnumerator growSlime(float _time, GameObject _elevatorTop, GameObject _elevatorBottom)
	{
		int childCount = 1;
		float timer = 0.0f;
		GameObject mid = PrefabCache.CurrentCache.ElevatorMid;
		GameObject lastChild = _elevatorTop;

		tk2dSpriteAnimator topFrameAnim
			= lastChild.transform.GetChild(0).Find("MidFlow").GetComponent<tk2dSpriteAnimator>();

		// Each frame, a pooled middle segment is added once the gap between the last segment and
		// the bottom exceeds one chunk. The segment's flow animation is synced to the top's, and
		// it is placed chunkCount chunks below the top. Growth stops early when play is no longer
		// allowed, unless the state is Purgatory.
		while (timer < _time)
		{
			float distance = (lastChild.transform.position - _elevatorBottom.transform.position).magnitude;

			// Each check adds at most one segment, so a large gap is filled over several frames.
			if (distance > ElevatorBlock.ElevatorChunkSize)
			{
				GameObject go = ElevatorBlock.ElevatorMidPool.Acquire(mid);
				Renderer r = go.GetComponentInChildren<Renderer>();
				r.sortingLayerName = "Effects";
				r.sortingOrder = 2;

				tk2dSpriteAnimator anim
					= go.transform.Find("MidFlow").GetComponent<tk2dSpriteAnimator>();

				anim.SetFrame(topFrameAnim.CurrentFrame);
				anim.PlayFrom(topFrameAnim.ClipTimeSeconds);

				go.transform.SetParent(_elevatorTop.transform);
				go.transform.localPosition = Vector3.down * (childCount * ElevatorBlock.ElevatorChunkSize);

				lastChild = go;
				childCount++;
			}

			yield return null;

			if (!BGameStateManager.PlayerAllowedToPlay
				&& (BGameStateManager.CurrentGameState != GameState.Purgatory)) break;

			timer += Time.deltaTime;
		}

		if (timer >= Time.deltaTime)
		{
			yield return new WaitForSeconds(0.2f);
			// The column slides down 4 blocks over 1.25 seconds. Then every child after the first
			// whose name contains Mid is returned to the pool, and both ends are destroyed.
			iTween.MoveBy(_elevatorTop, iTween.Hash("y", -4 * GameplayCameraSettings.BlockSize,
											   		"time", 1.25f,
			                                  		"easeType", iTween.EaseType.linear));

			yield return new WaitForSeconds(1.25f);

			for (int i = _elevatorTop.transform.childCount - 1; i > 0; --i)
			{
				GameObject go = _elevatorTop.transform.GetChild(i).gameObject;

				if (go.name.Contains("Mid"))
				{
					ElevatorBlock.ElevatorMidPool.Release(go);
				}
			}

			Destroy(_elevatorTop);
			Destroy(_elevatorBottom);
		}
	}
}
