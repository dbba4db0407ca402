/*
 * Represents the player in the block grid. CreateVisual instantiates the current skin's prefab
 * directly, makes it the only AudioListener, stores its jump motion and trail components in
 * Player's static slots, and optionally attaches a shield child. Moves go through the
 * offset-taking UpdateLocationAndTransform, which either snaps the transform or hands a jump to
 * BBlockMotion. CreateVisual must run before any move, since moves rely on TransformHandle,
 * PlayerAnimator and Player.CurrentJumpMotion, which it assigns.
 */
using System;
using UnityEngine;

public sealed class PlayerBlock : Block {
    /// <summary>
    /// Loaded on first need and then shared by every PlayerBlock.
    /// </summary>
    private static UnityEngine.GameObject shieldPrefab;

    public PlayerBlock(int _x, uint _y, bool _setShieldActive = false)
        : base(_x, _y)
    {
        this.ShieldActive = _setShieldActive;
    }

    public static UnityEngine.Vector3 PlayerToWorldSpace(int _x, uint _y) {
        UnityEngine.Vector3 tmp = Block.BlockSpaceToWorldSpace(_x, _y);
        // Shifts the position half a block (96 units) down. Returning a Vector2 sets z to 0 when
        // it converts back to Vector3.
        return new UnityEngine.Vector2(tmp.x, tmp.y - (GameplayCameraSettings.BlockSize / 2));
    }

    public tk2dSpriteAnimator PlayerAnimator { get; set; }
    public UnityEngine.GameObject PlayerGameObject { get; set; }
    public bool ShieldActive { get; private set; }

    protected override GameObject getPrefab
    {
        get { return null; }
    }

    private int jumpFps
    {
        get { return 18; }
    }

    private int breakFps
    {
        get { return 18; }
    }

    /// <summary>
    /// True whenever the player object carries a BInvulnerable component.
    /// </summary>
    public bool IsInvulnerable { get { return TransformHandle.gameObject.GetComponent<BInvulnerable>() != null; } }

    /// <summary>
    /// Returns true only when an active shield had a visual to remove. ShieldActive is cleared
    /// first, so the shield counts as gone even when its child is missing.
    /// </summary>
    public bool BreakShield() {
        if(ShieldActive) {
            ShieldActive = false;
            
            UnityEngine.Transform shield = TransformHandle.Find("shield");
            if(shield) {
                shield.gameObject.AddComponent<BSelfDestroyer>();
                // Grows the shield to twice its scale over 0.35 s, then sends DestroySelf to the
                // shield object itself.
                iTween.ScaleTo(shield.gameObject, iTween.Hash("scale", UnityEngine.Vector3.one * 2f, "easeType", iTween.EaseType.easeOutCirc, "time", 0.35f, "oncomplete", "DestroySelf", "oncompletetarget", shield.gameObject));
                return true;
            } else {
                UnityEngine.Debug.LogError("Removing shield but no visual was available");
                return false;
            }
        } else { return false; }
    }

    public override UnityEngine.GameObject CreateVisual(bool _forceNonPool = false) {

        UnityEngine.GameObject player = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Characters/" + Player.CurrentSkin.ToString());

        PlayerGameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(player);
        PlayerGameObject.AddComponent<BDisablePrinter>();
        Player.CurrentTrailController = PlayerGameObject.AddComponent<BTrailController>();

        UnityEngine.AudioListener[] listeners = UnityEngine.Object.FindObjectsOfType<UnityEngine.AudioListener>();
        // Every existing listener is removed before one is added to the player, so only the
        // player's listener is left.
        foreach(UnityEngine.AudioListener a in listeners) { UnityEngine.Object.Destroy(a); }

        PlayerGameObject.AddComponent<UnityEngine.AudioListener>();

        Player.CurrentJumpMotion = PlayerGameObject.GetComponent<BJumpMotion>();
        PlayerAnimator = PlayerGameObject.GetComponent<tk2dSpriteAnimator>();

        // Without an AltJumpTime, the Jump clip's length sets the jump duration, so its rate is
        // pinned at 18 fps here; with one, the clip keeps its own rate.
        if (Player.CurrentJumpMotion.AltJumpTime == 0) { PlayerAnimator.GetClipByName("Jump").fps = this.jumpFps; }
        PlayerAnimator.GetClipByName("BreakBlock").fps = this.breakFps;

        TransformHandle = PlayerGameObject.transform;
        // An immediate move places the new visual on its current cell without a jump.
        UpdateLocationAndTransform(x, y, true);

        PlayerGameObject.name = this.GetType().ToString();
        PlayerGameObject.tag = "Player";

        if(ShieldActive) {
            if(!shieldPrefab) { shieldPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/ShieldPrefab"); }
            UnityEngine.GameObject shield = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(shieldPrefab);
            // BreakShield finds the shield by this exact child name.
            shield.name = "shield";
            shield.transform.parent = PlayerGameObject.transform;
            // Raises the shield 96 units, cancelling the downward shift in PlayerToWorldSpace so
            // the shield centres on the block's own world position.
            shield.transform.localPosition = UnityEngine.Vector3.zero + (GameplayCameraSettings.BlockSize / 2) * UnityEngine.Vector3.up;
        }

        return PlayerGameObject;
    }

    /// <summary>
    /// The two callbacks travel only inside the jump packet, so an immediate move never invokes
    /// them.
    /// </summary>
    public void UpdateLocationAndTransform(int _x, uint _y, UnityEngine.Vector2 _offset = default(UnityEngine.Vector2), bool _immediate = false, Action _onUpdateStart = null, Action _onUpdateEnd = null) {
        x = _x;
        y = _y;

        UnityEngine.Vector3 destination = PlayerBlock.PlayerToWorldSpace(x, y) + (UnityEngine.Vector3)_offset;

        if(_immediate) {
            this.TransformHandle.position = destination;
        } else {
            if(Player.CurrentJumpMotion.AltJumpTime == 0) {
                // The jump lasts as long as one play of the Jump clip; for example, 18 frames at
                // 18 fps give 1 s.
                float time = PlayerAnimator.GetClipByName("Jump").frames.Length / PlayerAnimator.GetClipByName("Jump").fps;
                BBlockMotion.SetBlockInJumpMotion(this.TransformHandle, new JumpMotionPacket(destination, time, Player.CurrentJumpMotion.MotionPath, _onUpdateStart, _onUpdateEnd));
            } else { BBlockMotion.SetBlockInJumpMotion(this.TransformHandle, new JumpMotionPacket(destination, Player.CurrentJumpMotion.AltJumpTime, Player.CurrentJumpMotion.MotionPath, _onUpdateStart, _onUpdateEnd)); }
        }
    }

    /// <summary>
    /// Forwards with a zero offset, so calls made through the Block type get the same snap-or-jump
    /// behaviour.
    /// </summary>
    public override void UpdateLocationAndTransform(int _x, uint _y, bool _immediate = false, System.Action _onUpdateStart = null, System.Action _onUpdateEnd = null) {
        UpdateLocationAndTransform(_x, _y, UnityEngine.Vector2.zero, _immediate, _onUpdateStart, _onUpdateEnd);
    }
}
