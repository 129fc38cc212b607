/*
 * Chooses one texture for every listed renderer from the baked bone's local Y, which encodes a
 * shape index in steps of 0.01. A cooldown limits how often swaps can happen, and shapes must be
 * non-empty.
 */
using UnityEngine;

public class TextureSwapOnBlendShape : MonoBehaviour {

    [System.Serializable]
    public class ShapeInfo {
        public Texture texture;
    }

    public Transform bakedBone;
    public SkinnedMeshRenderer[] renderers;
    public ShapeInfo[] shapes;
    public float swapCooldown;

    private float swapCooldownTimer;
    private int lastIndex = -1;

    void Start() {
        Update();
    }

	void Update () {

        swapCooldownTimer -= Time.deltaTime;
        if (swapCooldownTimer > 0)
            return;

        // A swap happens only when Y lies within 0.001 of a step. Y 0.03 leaves a remainder near 0
        // and gives index 3, while Y 0.025 leaves 0.005 and is skipped.
        float pos = Mathf.Repeat(bakedBone.localPosition.y, 0.01f);
        if (pos > 0.001f && pos < 0.009f)
            return;

        int index = Mathf.RoundToInt(bakedBone.localPosition.y * 100f);
        index = Mathf.Clamp(index, 0, shapes.Length-1);
        if(index == lastIndex)
            return;

        lastIndex = index;
        swapCooldownTimer = swapCooldown;

        ShapeInfo shape = shapes[index];

        for(int i = 0; i < renderers.Length; i++) {
            renderers[i].material.mainTexture = shape.texture;
        }
	}
}
