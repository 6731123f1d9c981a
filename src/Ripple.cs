/*
 * Grows a UI ripple from zero to MaxSize while fading it from an opaque StartColor to a
 * transparent EndColor, then destroys it.
 */
using UnityEngine;

public class Ripple : MonoBehaviour
{
    public float Speed;
    public float MaxSize;
    public Color StartColor;
    public Color EndColor;
    // Use this for initialization
    void Start()
    {
        transform.localScale = new Vector3(0, 0, 0);
        GetComponent<UnityEngine.UI.Image>().color = new Color(StartColor.r, StartColor.g, StartColor.b, 1);
    }

    // Update is called once per frame
    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(MaxSize, MaxSize, MaxSize), Time.deltaTime * Speed);
        GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(GetComponent<UnityEngine.UI.Image>().color, new Color(EndColor.r, EndColor.g, EndColor.b, 0), Time.deltaTime * Speed);
        // Lerping by deltaTime * Speed only approaches MaxSize, so reaching 99.5% of it counts as
        // finished; with MaxSize 2 that is a scale of 1.99.
        if (transform.localScale.x >= MaxSize * 0.995f)
        {
            Destroy(gameObject);
        }
    }
}
