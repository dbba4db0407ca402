/*
 * Ordinary walkable block whose look is chosen from cached top prefabs and whose instances come
 * from a shared static pool.
 */
using UnityEngine;

public class TraversableBlock : Block {
    public static readonly ObjectPool TraversablePool = new ObjectPool(createBlock, Block.initBlock);
    private static UnityEngine.GameObject createBlock() {
        // Pooled instances use RandomTop(1, 3), a choice separate from the weighted roll in
        // getPrefab.
        return UnityEngine.Object.Instantiate<UnityEngine.GameObject>(PrefabCache.CurrentCache.RandomTop(1, 3));
    }

    public TraversableBlock(int _x, uint _y) : base(_x, _y) {
        this.poolHandle = TraversableBlock.TraversablePool;
    }

    protected override GameObject getPrefab
    {
        get {
            // Each read rolls again: a value up to 0.78, about 78% of reads, picks RandomTop(1,
            // 2), and anything above picks Top3.
            float random = UnityEngine.Random.Range(0f, 1f);

            if (random <= 0.78f) { return PrefabCache.CurrentCache.RandomTop(1, 2); }
            else { return PrefabCache.CurrentCache.Top3; }
        }
    }
}
