/*
 * Portal block that shares one static ObjectPool built from a prefab loaded from Resources.
 * LoadResources must run before any PortalBlock is constructed, because the constructor copies
 * PortalPool, which stays null until then; later calls do nothing. DepressButton triggers a press
 * on the visual's first child after a delay.
 */
using System;
using UnityEngine;

public class PortalBlock : EnterableBlock {
    public static ObjectPool PortalPool { get; private set; }
    private static GameObject prefab;

    private static GameObject createBlock() {
        return UnityEngine.Object.Instantiate<GameObject>(prefab);
    }

    public PortalBlock(int _x, uint _y) : base(_x, _y) {
        this.poolHandle = PortalBlock.PortalPool;
    }

    protected override GameObject getPrefab
    {
        get { return prefab; }
    }

    public static void LoadResources() {
        if(PortalPool == null) {
            PortalPool = new ObjectPool(createBlock, Block.initBlock);
            prefab = Resources.Load<GameObject>("Prefabs/Environments/PortalPrefab");
        }
    }

    public void DepressButton(float _delay) {
        UnityEngine.Transform visualButton = this.TransformHandle.GetChild(0);
        visualButton.gameObject.AddComponent<BDepressButton>();
        // A zero move lasting 0.001 s serves only to call Depress on the button object after
        // _delay seconds.
        iTween.MoveBy(visualButton.gameObject, iTween.Hash("y", 0, "time", 0.001f, "delay", _delay, "oncomplete", "Depress", "oncompletetarget", visualButton.gameObject));
    }
}
