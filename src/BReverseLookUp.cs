using UnityEngine;

/// <summary>
/// Leads from a block's visual back to the block; PickupBlock sets it on every visual it creates.
/// </summary>
public class BReverseLookUp : MonoBehaviour
{
    public Block BlockRef;
}
