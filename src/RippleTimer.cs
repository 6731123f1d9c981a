/*
 * Every Rate seconds, asks the UIRipple on the same object for a ripple at Offset and cycles its
 * colours through Colors.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIRipple))]
public class RippleTimer : MonoBehaviour {
    
    public Vector2 Offset;
    public float Rate;
    public List<Color> Colors = new List<Color>();
    private int ColorIndex = 0;

    private float T = 0;

    // Update is called once per frame
    void Update () {
        if (Time.time - T >= Rate)
        {
            GetComponent<UIRipple>().CreateRipple(Offset);
            T = Time.time;

            if(Colors.Count > 0)
            {
                // The colours are set after CreateRipple, so they apply to the next ripple; with
                // three colours the index runs 0, 1, 2, 0.
                GetComponent<UIRipple>().StartColor = Colors[ColorIndex];
                GetComponent<UIRipple>().EndColor = Colors[ColorIndex];

                ColorIndex++;
                ColorIndex = ColorIndex % Colors.Count;
            }
        }
	}
}
