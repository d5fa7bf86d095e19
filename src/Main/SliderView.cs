using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>A settings row with a volume slider ("Slider").</summary>
public class SliderView : MonoBehaviour
{
    /// <summary>Calls listener with the slider's value each time it changes.</summary>
    public void AddValueChangedListener(UnityAction<float> listener)
    {
        GameUtility.GetChildComponent<Slider>(gameObject, "Slider").onValueChanged.AddListener(listener);
    }
}
