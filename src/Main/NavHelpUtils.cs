using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The tutorial guide. A tutorial is a chain of steps (NavHelpBuilder); showing a step opens the
/// NavHelpScene over the screen, or redraws it when it is open. Also keeps the guide's Spine
/// characters between steps, and the spare canvas margins (h, w) the steps' positions allow for.
/// </summary>
public class NavHelpUtils : SingletonAutoMono<NavHelpUtils>
{
    /// <summary>Spare canvas height above and below the 1136x640 design, when the canvas matches width.</summary>
    public static float h;
    /// <summary>Spare canvas width left and right of the design, when the canvas matches height.</summary>
    public static float w;

    /// <summary>The step on show.</summary>
    public NavHelpBuilder Builder;

    readonly Dictionary<string, List<GameObject>> cachedNPC = new Dictionary<string, List<GameObject>>();

    /// <summary>Hands callback a character of this skin: one kept from an earlier step, else a new one.</summary>
    public void GetCachedNPC(string skin, Action<GameObject> callback)
    {
        if (cachedNPC.TryGetValue(skin, out List<GameObject> list))
        {
            list.RemoveAll(go => go == null);
            if (list.Count > 0)
            {
                GameObject npc = list[0];
                list.RemoveAt(0);
                npc.SetActive(true);
                callback(npc);
                return;
            }
        }
        SimpleLoader.InstantiateGameObjectAsync(ABManager.PrefabCommon, skin, (npc) =>
        {
            npc.name = skin;
            callback(npc);
        });
    }

    /// <summary>Takes a character off the tutorial screen and keeps it under its skin name.</summary>
    public void CacheNPC(string skin, GameObject npc)
    {
        npc.transform.SetParent(transform, false);
        npc.SetActive(false);
        if (!cachedNPC.TryGetValue(skin, out List<GameObject> list))
        {
            list = new List<GameObject>();
            cachedNPC[skin] = list;
        }
        list.Add(npc);
    }

    /// <summary>Where a step asks the player to tap: the centre (postion) and size; no tap target by default.</summary>
    public class ClickPosition
    {
        public Vector2 postion = Vector2.negativeInfinity;
        public float width;
        public float height;
    }

    /// <summary>The guide character speaking in a step.</summary>
    public class NavNPC
    {
        public string Skin;
        public string Name;
        public string Text;
        public NavHelpBuilder.NPCDirection Direction;
        public NavHelpBuilder.NPCSkinColor Color = NavHelpBuilder.NPCSkinColor.BLUE;
    }

    /// <summary>A faint copy of a character standing beside the step.</summary>
    public class Shadow
    {
        public string Skin;
        public NavHelpBuilder.NPCDirection Direction;
        public NavHelpBuilder.NPCSkinColor Color = NavHelpBuilder.NPCSkinColor.BLUE;
    }

    /// <summary>One tutorial step, set up by its Set methods and chained with SetNextBuilder.</summary>
    public class NavHelpBuilder
    {
        public enum NPCDirection
        {
            LEFT,
            RIGHT,
            FORWARD,
            RightTop
        }

        public enum NPCSkinColor
        {
            BLUE,
            RED
        }

        public NavNPC npc;
        public Shadow shadow;
        public string Text;
        public ClickPosition clickPosition = new ClickPosition();
        /// <summary>Where the little guide sprite stands; not shown by default.</summary>
        public Vector2 spritePosition = Vector2.negativeInfinity;
        /// <summary>The window-open event (NavHelpMediator.WINDOW_OPEN's body) that ends the step.</summary>
        public string ClickEvent;
        /// <summary>True when a tap anywhere ends the step.</summary>
        public bool Touch;
        /// <summary>True when the step offers a skip button.</summary>
        public bool Skip;
        /// <summary>True when ending the step records tutorial Index as done.</summary>
        public bool Save;
        public int Index;
        public NavHelpBuilder NextBuilder;
        public Action onStepStart;
        public Action onStepEnd;
        public Action onClose;
        public Action skipCallback;

        /// <summary>What runs when the step ends.</summary>
        public NavHelpBuilder SetCallback(Action callback)
        {
            onStepEnd = callback;
            return this;
        }

        public NavHelpBuilder SetSkip(bool skip)
        {
            Skip = skip;
            return this;
        }

        public NavHelpBuilder SetTouch(bool touch)
        {
            Touch = touch;
            return this;
        }

        public NavHelpBuilder SetNPC(string skin, string name, string text, NPCDirection direction)
        {
            npc = new NavNPC { Skin = skin, Name = name, Text = text, Direction = direction };
            return this;
        }

        public NavHelpBuilder SetText(string text)
        {
            Text = text;
            return this;
        }

        public NavHelpBuilder SetClickPosition(Vector2 position, float width, float height)
        {
            clickPosition = new ClickPosition { postion = position, width = width, height = height };
            return this;
        }

        public NavHelpBuilder SetClickEvent(string clickEvent)
        {
            ClickEvent = clickEvent;
            return this;
        }

        public NavHelpBuilder SetSpritePosition(Vector2 position)
        {
            spritePosition = position;
            return this;
        }

        public NavHelpBuilder SetSave(bool save, int index)
        {
            Save = save;
            Index = index;
            return this;
        }

        public NavHelpBuilder SetNextBuilder(NavHelpBuilder next)
        {
            NextBuilder = next;
            return this;
        }

        /// <summary>Shows this step: opens the tutorial screen, or redraws it when it is open.</summary>
        public void Show()
        {
            getInstance().Builder = this;
            if (SceneManager.GetSceneByName("NavHelpScene").isLoaded)
            {
                Facade.Instance.SendNotification("NavHelpMediator.NEXT_DIALOGUE");
            }
            else
            {
                SimpleLoader.LoadSceneAsync("NavHelpScene", null, LoadSceneMode.Additive, false);
            }
        }
    }
}
