/*
 * A serializable parameterless UnityEvent, so listeners can be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ProgressBar.Utils
{
    [System.Serializable]
    public class OnCompleteEvent : UnityEvent
    {
    }
}
