/// <summary>
/// Block for a pickup item whose visual bobs in place. Moving it snaps the transform straight to
/// the new block position whatever _immediate says, and stops and restarts the bob animation around
/// the move. Its visual carries a BReverseLookUp pointing back at this block.
/// </summary>
public class PickupBlock : Block {
    public PickupBlock(int _x, uint _y)
        : base(_x, _y)
    {
    }

    public override void UpdateLocationAndTransform(int _x, uint _y, bool _immediate = false, System.Action _onUpdateStart = null, System.Action _onUpdateEnd = null) {
        x = _x;
        y = _y;
        // Both callbacks run synchronously, the start callback before the snap and the end
        // callback after the bob restarts.
        if(_onUpdateStart != null) { _onUpdateStart(); }

        BPickup pickup = TransformHandle.GetComponent<BPickup>();
        pickup.StopBobAnimation();

        TransformHandle.position = Block.BlockSpaceToWorldSpace(_x, _y);
        
        pickup.StartBobAnimation();

        if (_onUpdateEnd != null) { _onUpdateEnd(); }
    }

    public override UnityEngine.GameObject CreateVisual(bool _forceNonPool = false) {
        UnityEngine.GameObject newGameObject = base.CreateVisual(_forceNonPool);

        BReverseLookUp reverseLookUpComponent = newGameObject.GetComponent<BReverseLookUp>();
        // The component is added only when absent, so a visual that already has one is reused
        // instead of receiving a second.
        if(reverseLookUpComponent == null) { reverseLookUpComponent = newGameObject.AddComponent<BReverseLookUp>(); }
        reverseLookUpComponent.BlockRef = this;

        return newGameObject;
    }
}
