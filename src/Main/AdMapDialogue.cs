using System.Collections.Generic;
using HotFix_Common;
using HotFix_View;
using Newtonsoft.Json.Linq;

/// <summary>
/// What an NPC says on an adventure map at one moment: lines of the map's table entry, each an NPC
/// and the id of its text in the system locale table's "AdventureMapDialogue" sheet.
/// </summary>
public class AdMapDialogue
{
    public AdventureMapDialogueTrigger Trigger { get; private set; }

    private readonly List<string> m_npcs = new List<string>();
    private readonly List<string> m_texts = new List<string>();

    public AdMapDialogue(JObject data)
    {
        Trigger = (AdventureMapDialogueTrigger)data.Value<int>("trigger");
        foreach (JObject line in (JArray)data["lines"])
        {
            m_npcs.Add(line.Value<string>("npc"));
            m_texts.Add(line.Value<string>("text"));
        }
    }

    /// <summary>Shows the lines one after another in the guide's NPC box; a touch moves on.</summary>
    public void Show()
    {
        NavHelpUtils.NavHelpBuilder first = null;
        NavHelpUtils.NavHelpBuilder last = null;
        for (int i = 0; i < m_texts.Count; i++)
        {
            string text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMapDialogue", m_texts[i]);
            NavHelpUtils.NavHelpBuilder builder = new NavHelpUtils.NavHelpBuilder().SetCallback(null).SetSkip(false).SetNPC(m_npcs[i], "", text, NavHelpUtils.NavHelpBuilder.NPCDirection.RightTop).SetTouch(true);
            if (last == null)
            {
                first = builder;
            }
            else
            {
                last.SetNextBuilder(builder);
            }
            last = builder;
        }
        if (first != null)
        {
            first.Show();
        }
    }
}
