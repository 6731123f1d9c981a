using UnityEngine;

/// <summary>
/// Reads the finger (mouse button 0). A drag to the left or right is a swipe; a touch lifted without
/// moving is none. swipeVectorX.x is the drag as a share of the screen width, kept after the finger
/// is lifted until the next touch.
/// </summary>
public class InputMaster : MonoBehaviour
{
    public enum SwipeStatus
    {
        None,
        Swiping,
        Left,
        Right
    }

    private static InputMaster instance;

    public SwipeStatus swipeStatus = SwipeStatus.None;
    public SwipeStatus lastSwipeDetected = SwipeStatus.None;
    public Vector3 swipeVectorX;

    private Vector3 touchStart;

    public static InputMaster Instance
    {
        get
        {
            if (!instance)
                instance = FindObjectOfType<InputMaster>();
            return instance;
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = Input.mousePosition;
            swipeStatus = SwipeStatus.Swiping;
        }

        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            swipeVectorX = new Vector3((Input.mousePosition.x - touchStart.x) / Screen.width, 0, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            swipeStatus = SwipeStatus.None;
            if (swipeVectorX.x < 0)
                lastSwipeDetected = SwipeStatus.Left;
            else if (swipeVectorX.x > 0)
                lastSwipeDetected = SwipeStatus.Right;
        }
    }

    public void ResetLastSwipe()
    {
        lastSwipeDetected = SwipeStatus.None;
    }
}
