/*
 * Keeps a static stack of live blocking layers. Show instantiates the prefab, Awake pushes the new
 * instance, and Remove pops the newest one and destroys it, after a delay if one is given.
 * OnDestroy also drops an instance that is destroyed some other way.
 */
using UnityEngine;
using System.Collections.Generic;
public class BlockLayer : MonoBehaviour {
    private static List<BlockLayer> blocks = new List<BlockLayer>();
    void Awake() {
        blocks.Add(this);
    }
    void OnDestroy() {
        blocks.Remove(this);
    }
    public static void Show(string name = "Prefabs/BlockLayer2") {
        Object.Instantiate(Resources.Load<BlockLayer>(name));
    }
    public static void Remove(float delay = 0) {
        if (blocks.Count > 0) {
            var block = blocks[blocks.Count - 1];
            // Popped at once, so a second Remove that runs during the delay takes the next layer
            // down.
            blocks.RemoveAt(blocks.Count - 1);
            if (delay > 0) {
                UnityEngine.Object.Destroy(block.gameObject, delay);
            } else {
                UnityEngine.Object.Destroy(block.gameObject);
            }
        }
    }
}
