using UnityEngine;

/// <summary>
/// An on/off switch; each click flips isOn.
/// </summary>
public class Switch : MonoBehaviour
{
    public bool isOn = true;

    public void OnClick()
    {
        isOn = !isOn;
    }
}
