/*
 * Turret hazard block with its own pool of cached turret prefab instances. Activation defers to
 * the base class. Deactivation never calls the base; instead it asks the visual's BTurretHazard
 * component, if there is one, to interrupt and disable itself.
 */
using System;
using UnityEngine;

public class TurretBlock : TraversableBlock {
    public static readonly ObjectPool TurretPool = new ObjectPool(createBlock, Block.initBlock);
    private static UnityEngine.GameObject createBlock() {
        return UnityEngine.Object.Instantiate<UnityEngine.GameObject>(PrefabCache.CurrentCache.Turret);
    }

    public TurretBlock(int _x, uint _y) : base(_x, _y) {
        this.poolHandle = TurretBlock.TurretPool;
    }

    protected override UnityEngine.GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.Turret; }
    }

    public override void SetActive(bool _active)
    {        
        if(_active) { base.SetActive(true); }
        else if(this.TransformHandle != null) {
            BTurretHazard turretHazard = TransformHandle.GetComponent<BTurretHazard>();
            if(turretHazard != null) {
                turretHazard.InterruptAndDisable();
            }
        }
    }
}
