using UnityEngine;
using System; // For Exception

public class TouchGestures : MonoBehaviour {

    public static TouchGestures instance;

	enum States
	{
		None,				// Process all down touches
		RecentlyDown,		// Waiting for a gesture
        SwipeRecognised
	}
    
	public float TurnDelta { get; private set; }
	public float TurnAngle { get; private set; }
	public float PinchDelta { get; private set; }
	public float PinchDistance { get; private set; }

    const float pinchTurnRatio = Mathf.PI / 2f;
	const float minTurnAngle = 0f;
	const float pinchRatio = 1f;
	const float minPinchDistance = 0f;
	const float panRatio = 1f;
	const float minPanDistance = 0f;

    States state;
    Vector3 touchDownPos;

    [SerializeField]
    float swipeDistanceInches = 0.2f;
    float swipeRecogniseDistanceSqr;

    void Awake()
    {
        if(instance != null)
        {
            throw new UnityException("Singleton instance already exists");
        }
        instance = this;

        // Screen.dpi is 0 where the device does not report its density: Android's baseline density then.
        float swipeDistancePixels = (Screen.dpi > 0f ? Screen.dpi : 160f) * swipeDistanceInches;
        swipeRecogniseDistanceSqr = swipeDistancePixels * swipeDistancePixels;

        ResetGestures();
    }

    public void ResetGestures()
    {
        state = States.None;
        touchDownPos = Vector3.zero;
    }

    void OnDestroy() 
	{
        if(instance == this)
        {
            instance = null;
        }
	}


    public GestureTypes UpdateGestures()
    {
        switch (state)
        {
            case States.None:
                {
					// No other interactions so process down touches
					if (Input.GetMouseButtonDown (0))
					{
						touchDownPos = Input.mousePosition;

						state = States.RecentlyDown;
					}

                    return GestureTypes.None;
                }

            case States.RecentlyDown:
                {
                    // We have finger being held down

					// In process of a gesture so if go multi touch then reset
					if (Input.touches.Length > 1)
					{
						state = States.None;
						return GestureTypes.None;
					}

                    Vector3 swipeVector = Input.mousePosition - touchDownPos;

                    if(swipeVector.sqrMagnitude > swipeRecogniseDistanceSqr)
                    {
                        state = States.SwipeRecognised;
                        if(Mathf.Abs(swipeVector.y) > Mathf.Abs(swipeVector.x))
                        {
                            return swipeVector.y > 0f ? GestureTypes.SwipeUp : GestureTypes.SwipeDown;
                        }
                        else
                        {
                            return swipeVector.x > 0f ? GestureTypes.SwipeRight : GestureTypes.SwipeLeft;
                        }
                    }

					else if (Input.GetMouseButtonUp(0))
					{
						state = States.None;

						return GestureTypes.Tap;
                    }
                   
                    return GestureTypes.None;
                }

            case States.SwipeRecognised:
                {
                    if(Input.GetMouseButtonUp(0))
                    {
                        state = States.None;
                    }
                    return GestureTypes.None;
                }
                

            default:
                {
                    throw new Exception("Unhandled touch state '" + state + "'");
                }
        }
    }

    public void Calculate()
    {
		TurnDelta = 0f;
		PinchDelta = 0f;

		if (Input.touchCount == 2) 
		{
			Touch touch0;	// The left-most touch
			Touch touch1;	// The right-most touch

			// Finger 1 is lower left
			if (Input.touches [0].position.x < Input.touches [1].position.x) 
			{
				touch0 = Input.touches [0];
				touch1 = Input.touches [1];
			} 
			else 
			{
				touch0 = Input.touches [1];
				touch1 = Input.touches [0];
			}

			// Both touches must have moved
			if (touch0.deltaPosition.magnitude > 0.01f)
			{
				if(touch1.deltaPosition.sqrMagnitude > 0.01f ) 
				{

                    PinchDistance = 0f;
                    TurnAngle = 0f;

					// Calculate distance between current touches
					PinchDistance = Vector2.Distance (touch0.position, touch1.position);

					// Calculate distance with no delta movement (last position)
					float prevPinch = Vector2.Distance (
						                  (touch0.position - touch0.deltaPosition), 
						                  (touch1.position - touch1.deltaPosition)
					                  );
					
					PinchDelta = PinchDistance - prevPinch;

					// cut off small pinches
					if ( Mathf.Abs(PinchDelta) > minPinchDistance )
					{
						// stronger response
						PinchDelta *= pinchRatio;
					}
					else
					{
						PinchDelta = 0f;
						PinchDistance = 0f;
					}

					// Get the angle between the two current touches
					TurnAngle = Angle (touch0.position, touch1.position);

					// Get the angle between the two touches with no delta movement (aka last position)
					float prevTurn = Angle (
						                 (touch0.position - touch0.deltaPosition), 
						                 (touch1.position - touch1.deltaPosition)
					                 );

					// Get the change in turn angle
					TurnDelta = Mathf.DeltaAngle (prevTurn, TurnAngle);

					// cut off small turns
					if ( Mathf.Abs(TurnDelta) > minTurnAngle)
					{
						// stronger response
						TurnDelta *= pinchTurnRatio;
					}
					else
					{
						TurnDelta = 0f;
						TurnAngle = 0f;
					}

                }
			}
		}
	}

    // Calculate the angle between two vectors
    private static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector3 from = pos2 - pos1;
        return Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg;
    }
}
