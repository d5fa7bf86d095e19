using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tip on an icon: a click on the icon shows its description and picture in a "promptPnl" box
/// over root, at the icon; another click, or the pointer leaving the icon, hides it. A new tip on
/// the same icon replaces the earlier one.
/// </summary>
public class PromptStyle
{
    static readonly ConditionalWeakTable<GameObject, PromptStyle> current = new ConditionalWeakTable<GameObject, PromptStyle>();

    private readonly GameObject m_obj;
    private readonly GameObject m_root;
    private readonly string m_desc;
    private readonly string m_icon;
    private readonly EventTrigger.Entry m_clickEntry;
    private readonly EventTrigger.Entry m_exitEntry;
    private GameObject m_tip;
    private bool m_shown;
    private bool m_removed;

    public PromptStyle(GameObject obj, string desc, GameObject root, string icon)
    {
        m_obj = obj;
        m_desc = desc;
        m_root = root;
        m_icon = icon;

        if (current.TryGetValue(obj, out PromptStyle earlier))
        {
            earlier.Remove();
        }
        current.AddOrUpdate(obj, this);

        EventTrigger trigger = obj.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = obj.AddComponent<EventTrigger>();
        }
        m_clickEntry = new EventTrigger.Entry();
        m_clickEntry.eventID = EventTriggerType.PointerClick;
        m_clickEntry.callback.AddListener((BaseEventData data) =>
        {
            if (m_shown)
            {
                Hide();
            }
            else
            {
                Show();
            }
        });
        trigger.triggers.Add(m_clickEntry);
        m_exitEntry = new EventTrigger.Entry();
        m_exitEntry.eventID = EventTriggerType.PointerExit;
        m_exitEntry.callback.AddListener((BaseEventData data) =>
        {
            Hide();
        });
        trigger.triggers.Add(m_exitEntry);
    }

    void Show()
    {
        m_shown = true;
        if (m_tip != null)
        {
            m_tip.SetActive(true);
            return;
        }
        SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabCommon, "promptPnl", (GameObject tip) =>
        {
            // The root or the icon may be gone, or this tip replaced, by the time it loads.
            if (m_removed || m_root == null || m_obj == null || m_tip != null)
            {
                Object.Destroy(tip);
                return;
            }
            m_tip = tip;
            m_tip.transform.SetParent(m_root.transform, false);
            m_tip.transform.position = m_obj.transform.position;
            GameUtility.GetChildComponent<Text>(m_tip, "lblDesc").text = m_desc;
            Image imgIcon = GameUtility.GetChildComponent<Image>(m_tip, "imgIcon");
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, m_icon, imgIcon, (Sprite sprite) =>
            {
                imgIcon.sprite = sprite;
            }, ".png");
            m_tip.SetActive(m_shown);
        });
    }

    void Hide()
    {
        m_shown = false;
        if (m_tip != null)
        {
            m_tip.SetActive(false);
        }
    }

    /// <summary>Takes this tip off its icon for good.</summary>
    void Remove()
    {
        EventTrigger trigger = m_obj.GetComponent<EventTrigger>();
        if (trigger != null)
        {
            trigger.triggers.Remove(m_clickEntry);
            trigger.triggers.Remove(m_exitEntry);
        }
        if (m_tip != null)
        {
            Object.Destroy(m_tip);
            m_tip = null;
        }
        m_shown = false;
        m_removed = true;
    }
}
