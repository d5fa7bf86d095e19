using UnityEngine;

/// <summary>One choice of a group of choices (a locale in the settings); id is its place in the group.</summary>
public class RadioButton : MonoBehaviour
{
    public int id;
}
