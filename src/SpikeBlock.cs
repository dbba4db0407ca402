/*
 * Spike hazard that behaves as a traversable block but is drawn with the cached spike prefab,
 * drawing instances from its own static pool rather than the traversable one.
 */
using System;
using UnityEngine;

public class SpikeBlock : TraversableBlock {
    public static readonly ObjectPool SpikePool = new ObjectPool(createBlock, Block.initBlock);
    private static UnityEngine.GameObject createBlock() {
        // CurrentCache is read each time the pool creates an object, not when the pool is built.
        return UnityEngine.Object.Instantiate<UnityEngine.GameObject>(PrefabCache.CurrentCache.Spike);
    }

    public SpikeBlock(int _x, uint _y) : base(_x, _y) {
        this.poolHandle = SpikeBlock.SpikePool;
    }

    protected override UnityEngine.GameObject getPrefab
    {
        get { return PrefabCache.CurrentCache.Spike; }
    }
}
