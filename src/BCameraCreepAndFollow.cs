using UnityEngine;
using System.Collections;

/// <summary>
/// A MonoBehaviour acting upon the main gameplay camera to 
/// 1. Maintain the camera's position at a certain height above 
/// the target <see cref="PlayerBlock"/>'s position, and 
/// 2. creep upwards at a given rate per second.
/// </summary>
public class BCameraCreepAndFollow : MonoBehaviour
{
    /// <summary>
    /// A callback which is invoked when the player block is determined to be off-screen,
    /// specifically when the top of the player block goes below the bottom of the screen
    /// </summary>
    public static event OnTargetOffScreen HandleTargetOffScreen;
    /// <summary>
    /// Fired at most once per camera follow setup.
    /// </summary>
    public delegate void OnTargetOffScreen();

    private float targetRow = 0;

    /// <summary>
    /// The target row will be updated with respect to game time increasing, 
    /// throughout <see cref="LateUpdate"/>
    /// </summary>
    public float TargetRow { get { return targetRow; }
        // The target row only rises; lower values are ignored so the camera never scrolls back
        // down.
        set 
        {
            if(value > targetRow)
                targetRow = value;
        }
    }

    /// <summary>
    /// The rate taken by the camera to lerp between its y positions.
    /// </summary>
    public float verticalLerpRate;

    /// <summary>
    /// A bool determining whether or not this camera will creep.
    /// When true (default), the creep speed will increase on 
    /// raising difficulty levels.
    /// </summary>
    private bool doCreep = true;
    
    /// <summary>
    /// A factor driving x deltas from the player block for the 
    /// focal point.
    /// </summary>
    public float FocalPointDeltaX = 0;
    
    /// <summary>
    /// A factor driving y deltas from the player block for the 
    /// focal point.
    /// </summary>
    public const uint FocalPointDeltaY = 2;

    /// <summary>
    /// The speed taken to lerp toward the focal point's x position,
    /// in the case of a lead.
    /// </summary>
    private const float horizontalLeadLerpRate = 5;
    
    /// <summary>
    /// The speed taken to lerp toward the focal point's x position,
    /// in the case of "easing" toward the PlayerBlock's position (similar to reset).
    /// </summary>
    private const float horizontalEaseLerpRate = 1.5f;
    
    /// <summary>
    /// The delay for the camera to wait before the camera will creep upwards.
    /// </summary>
    private const float followDelay = 0.05f;

    /// <summary>
    /// A parameter determining the y position (in screenspace) at which the camera is to 
    /// assume the player block has died off-screen, and call <see cref="HandleTargetOffScreen"/>
    /// </summary>
    private const float percentageBeforeOffScreenDeath = 0.50f;

    private bool delayEnded = false;

    Camera cam;
    private bool calledOffScreen = false;

    /// <summary>
    /// The target block this camera should initially follow.
    /// </summary>
    private PlayerBlock target;

    /// <summary>
    /// Checks if a position, namely <paramref name="_pos"/>, 
    /// is off-screen, judging by the top of a block 
    /// placed at that position.
    /// </summary>
    /// <param name="_pos">The position of a <see cref="PlayerBlock"/> in world space</param>
    /// <returns>True when objects at that position are to be dead</returns>
    public static bool WillPlayerBeOffScreen(Vector3 _pos)
    {
        // Returns false when the main camera has no follow component, so no off-screen death is
        // reported.
        var lerper = Camera.main.GetComponent<BCameraCreepAndFollow>();

        if (lerper)
        {
            return lerper.isPlayerDeadOffScreen(_pos);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sets this script's <see cref="PlayerBlock"/> target,
    /// and destroys and/or adds this script to the <see cref="GameObject"/>
    /// the main camera is attached to
    /// </summary>
    /// <param name="_target">The target on which to focus</param>
    public static void Go(PlayerBlock _target, bool _doCreep = true)
    {
        // fail silently at this function :(
        if (_target == null)
        {
            return;
        }

        var lerper = Camera.main.gameObject.GetComponent<BCameraCreepAndFollow>();

        if (lerper)
        {
            // Replacing the component resets the creep delay and lead state for each new target.
            Destroy(lerper);
        }

        lerper = Camera.main.gameObject.AddComponent<BCameraCreepAndFollow>();
        lerper.target = _target;
        lerper.calledOffScreen = false;
        lerper.doCreep = _doCreep;
        // Starts from the player's row so the camera does not sweep in from its old height.
        lerper.targetRow = PlayerBlock.PlayerToWorldSpace(0, _target.y).y;
		lerper.SetToDefaultLerpRate();
    }

    public void SetToElevatorLerpRate()
    {
        verticalLerpRate = 4f;
    }

    public void SetToDefaultLerpRate()
    {
        verticalLerpRate = 2.5f;
    }

    public void SetToJumpOnElevatorLerpRate()
    {
        verticalLerpRate = 4f;
    }

    /// <summary>
    /// Leads the camera by a given <paramref name="_dir"/> amount, assuming it is within +-1,
    /// subject to friction (multiplication).
    /// </summary>
    /// <param name="_dir"></param>
    public void LeadCamera(float _dir)
    {
        // Damped to 90 percent, so an input of 1 leads by 0.9 block.
        _dir *= 0.9f;

        // absolutely ensure there is an update 
        // done to the focalpointDeltaX when _dir
        // is not the exact same
        if(!Mathf.Approximately(_dir, FocalPointDeltaX))
            FocalPointDeltaX = _dir;


        if (recenter != null)
        {
            StopCoroutine(recenter);
        }
        // Each new lead restarts the 0.3 second timer; the lead only clears after input stops.
        recenter = StartCoroutine(waitAndBringBack());
    }
    private Coroutine recenter; 

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(followDelay);
        delayEnded = true;
    }

    private void Update()
    {
        // While riding an elevator, the target row follows the player upward so the camera keeps
        // pace.
        if (Player.PlayerBlock != null && Player.InElevator)
        {
            TargetRow = Player.PlayerBlock.TransformHandle.position.y;
        }
    }

    private void LateUpdate()
    {

        if (delayEnded && BGameStateManager.CurrentGameState == GameState.Gameplay && doCreep)
        {
            // Creep begins only after the start delay and only in Gameplay; at a speed of 2 and
            // block size 100 it adds 200 world units per second.
            targetRow += Time.deltaTime * blocksPerSecond * GameplayCameraSettings.BlockSize;
        }

        if (target.TransformHandle != null)
        {
            var pos = transform.position;
            pos.y = worldSpaceFocal;
            // Frame-rate lerp: at rate 2.5 and 60 frames per second, each frame closes about 4
            // percent of the gap.
            transform.position = Vector3.Lerp(transform.position, pos, verticalLerpRate * Time.deltaTime);

            pos = transform.position;
            pos.x = target.TransformHandle.position.x + FocalPointDeltaX * GameplayCameraSettings.BlockSize;

            // A lead moves at rate 5; returning to center eases at 1.5.
            float lerpRateToUse = !Mathf.Approximately(0f, FocalPointDeltaX)
                ? horizontalLeadLerpRate : horizontalEaseLerpRate;

            transform.position = Vector3.Lerp(transform.position, pos, lerpRateToUse * Time.deltaTime);

        }

        if (HandleTargetOffScreen != null && !calledOffScreen && target != null && target.TransformHandle != null
            && isPlayerDeadOffScreen(target.TransformHandle.position))
        {
            calledOffScreen = true;
            HandleTargetOffScreen();
        }
    }

    public IEnumerator RecenterCamera(float _time)
    {
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
			"y", PlayerBlock.PlayerToWorldSpace(Player.PlayerBlock.x, Player.PlayerBlock.y + FocalPointDeltaY).y,
			"time", _time,
			"easeType", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(_time);
    }

    private IEnumerator waitAndBringBack()
    {
        yield return new WaitForSeconds(.3f);

        FocalPointDeltaX = 0;
    }

    /// <summary>
    /// The speed over time unit which the creep moves objects, in terms of blocks + the scroll speed
    /// as read from <see cref="BDifficultyManager"/>s
    /// </summary>
    private float blocksPerSecond
    {
        get { return BDifficultyManager.Instance.CurrentDifficulty.ScrollSpeed; }
    }

    /// <summary>
    /// The quantity taken by <see cref="targetRow"/>, when added to the multiple of 
    /// <see cref="GameplayCameraSettings.BlockSize"/> by <see cref="FocalPointDeltaY" />
    /// </summary>
    private float worldSpaceFocal
    {
        // The focal point sits two blocks above the target row.
        get { return targetRow + (FocalPointDeltaY * GameplayCameraSettings.BlockSize); }
    }

    private bool isPlayerDeadOffScreen(Vector3 _pos)
    {
        // Tests the top edge of the block, half a block above its center; death is reported only
        // when that edge passes below the screen bottom.
        float playerTop = cam.WorldToScreenPoint(_pos + Vector3.up * GameplayCameraSettings.BlockSize / 2).y;
        return playerTop < 0;
    }

}
