using UnityEngine;

/// <summary> Scrolls a texture or uv's based on time and animation curves </summary>
class ScrollingUVsAnimCurve : MonoBehaviour {

	// internal references
	private Material thisMaterial;
	private Vector2 offset;
    private Renderer myRenderer;
    
	/// <summary> Whether or not the X-axis is scrolled </summary>
	public bool xAxis;
	
    /// <summary> Whether or not the Y-axis is scrolled </summary>
	public bool yAxis;

    /// <summary> Scroll speed </summary>
    public float speed = 1.0f;

    public AnimationCurve animCurveX;
    public AnimationCurve animCurveY;

    private float time;
    public float xOffsetSpeed;
    public float yOffsetSpeed;

    void Awake() {

        myRenderer = GetComponent<Renderer>();
        if (myRenderer == null) {
            Debug.LogWarning("Could not find renderer for '" + gameObject.name + "', disabling ScrollingUVs");
            Destroy(this);
            return;
        }

        // Renderer.material is a per-renderer instance, so scrolling doesn't change other objects'
        // material.
        thisMaterial = myRenderer.material;
        offset = thisMaterial.mainTextureOffset;
    }
	
	
	// Update is called once per frame
	void Update ()
    {
        // Time advances only while visible, so curves pause off screen.
        if (myRenderer.isVisible == false)
            return;

        time += Time.deltaTime;
        
        if (xAxis)
        {
            offset.x = animCurveX.Evaluate(time);
        }

        if (yAxis)
        {
            offset.y = animCurveY.Evaluate(time);
        }

		// With a curve on, speed adds just one frame's step to it: 0.3 + 2 × 0.016 = 0.332.
		if(xOffsetSpeed != 0.0f) {
			offset.x += xOffsetSpeed * Time.deltaTime;
		}

		if(yOffsetSpeed != 0.0f) {
			offset.y += yOffsetSpeed * Time.deltaTime;
		}

        // % keeps the sign: 1.25 wraps to 0.25, -1.25 to -0.25.
        offset.x = offset.x % 1.0f;
        offset.y = offset.y % 1.0f;

        thisMaterial.mainTextureOffset = offset;
	}
}
