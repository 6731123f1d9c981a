using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the number on its Text toward value.
/// </summary>
[RequireComponent(typeof(Text))]
public class IncrValue : MonoBehaviour
{
    public float value;

    private float shownValue;
    private const float countSpeed = 5f;

    void Update()
    {
        shownValue = Mathf.Lerp(shownValue, value, Time.deltaTime * countSpeed);
        // The last half unit is skipped so the count ends on value exactly.
        if (Mathf.Abs(value - shownValue) < 0.5f)
            shownValue = value;
        GetComponent<Text>().text = Mathf.RoundToInt(shownValue).ToString();
    }
}
