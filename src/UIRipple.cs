using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns ripples on a UI element: each is a child with an Image and a Ripple that grows and fades.
/// </summary>
public class UIRipple : MonoBehaviour
{
    public Color StartColor = new Color(1, 1, 1, 1);
    public Color EndColor = new Color(1, 1, 1, 1);
    public float Speed = 1;
    public float MaxSize = 4;
    public bool isAutoClickEnabled;

    /// <summary>
    /// Does nothing while isAutoClickEnabled is false.
    /// </summary>
    public void CreateRipple(Vector2 position)
    {
        if (!isAutoClickEnabled)
            return;

        GameObject rippleObject = new GameObject("Ripple");
        rippleObject.transform.SetParent(transform, false);
        rippleObject.transform.localPosition = position;
        rippleObject.AddComponent<Image>();

        Ripple ripple = rippleObject.AddComponent<Ripple>();
        ripple.Speed = Speed;
        ripple.MaxSize = MaxSize;
        ripple.StartColor = StartColor;
        ripple.EndColor = EndColor;
    }
}
