using UnityEngine;

/// <summary>A card perk's panel: its lock icon ("imgLock") shows while the perk is locked, its check mark ("imgCheck") once it is unlocked.</summary>
public class SkillCheckOn : MonoBehaviour
{
    public void SetSkillLock(bool locked)
    {
        transform.Find("imgLock").gameObject.SetActive(locked);
        transform.Find("imgCheck").gameObject.SetActive(!locked);
    }
}
