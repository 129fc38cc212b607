using UnityEngine;

// A horizontal pager of numItems pages: while enabled, a drag across the screen scrolls it (currentIndexF, in pages;
// a screen width a page) and on release it settles on the nearest page (currentIndex).
public class Carousel : MonoBehaviour
{
	[SerializeField] private int items = 1;
	[SerializeField] private float settleSpeed = 4f;

	private bool swipeEnabled, held;
	private float pressX, pressIndex;

	public int numItems
	{
		get { return items; }
		set
		{
			items = Mathf.Max(value, 1);
			currentIndex = Mathf.Min(currentIndex, items - 1);
		}
	}

	public int currentIndex { get; private set; }
	public float currentIndexF { get; private set; }
	public bool scrolling { get; private set; }

	public void Enable()
	{
		swipeEnabled = true;
	}

	public void Disable()
	{
		swipeEnabled = false;
		held = false;
	}

	private void Update()
	{
		if (swipeEnabled && Input.GetMouseButtonDown(0))
		{
			held = true;
			pressX = Input.mousePosition.x;
			pressIndex = currentIndexF;
		}
		if (held && Input.GetMouseButton(0))
		{
			currentIndexF = Mathf.Clamp(pressIndex - (Input.mousePosition.x - pressX) / Screen.width, 0f, items - 1);
		}
		else
		{
			if (held)
				currentIndex = Mathf.RoundToInt(currentIndexF);
			held = false;
			currentIndexF = Mathf.MoveTowards(currentIndexF, currentIndex, settleSpeed * Time.deltaTime);
		}
		scrolling = currentIndexF != currentIndex;
	}
}
