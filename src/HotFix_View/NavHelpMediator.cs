/*
 * Draws one step of a guided tutorial overlay from the shared NavHelpUtils Builder. A step can
 * include four panels that frame a clickable hole, an indicator, a text box or speech sprite, and
 * NPC and shadow animations. The constructor finds the child objects, wires every frame panel and
 * the sprite to OnTouch and the close button to skipping, then calls Show. A tap advances the step
 * only when Builder.Touch is set; otherwise the step advances when a NavHelpMediator.WINDOW_OPEN
 * notification names Builder.ClickEvent. Next runs the step-end callback, may save progress, and
 * then shows the next builder or unloads the scene; NEXT_DIALOGUE redraws the step through Show.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using HotFix_Common;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{

	/// <summary>
	/// The NavHelpMediator
	/// </summary>
	class NavHelpMediator: Mediator
	{
		#region Member

		public new const string NAME = "NavHelpMediator";

		GameObject _root;
		RectTransform rtTop;
		RectTransform rtRight;
		RectTransform rtBottom;
		RectTransform rtLeft;
		Transform pnlIndictor;
		Transform sprite;
		RectTransform textBg;
		GameObject goNpcLeft;
		GameObject goNpcRight;
		GameObject goShadowLeft;
		GameObject goShadowRight;
		GameObject goClickNext;
		Text mText;
		Text mSpriteText;
		Transform mSpriteHead;
		Button btnClose;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public NavHelpMediator(GameObject root) : base(NAME)
		{
			_root = root;
			textBg = GameUtility.GetChildComponent<RectTransform>(root, "txtbg");
			rtTop = GameUtility.GetChildComponent<RectTransform>(root, "pnlTop");
			rtRight = GameUtility.GetChildComponent<RectTransform>(root, "pnlRight");
			rtBottom = GameUtility.GetChildComponent<RectTransform>(root, "pnlBottom");
			rtLeft = GameUtility.GetChildComponent<RectTransform>(root, "pnlLeft");
			sprite = GameUtility.GetChild(root, "sprite");
			mSpriteHead = GameUtility.GetChild(sprite.gameObject, "imgHead");
			mSpriteText = GameUtility.GetChildComponent<Text>(root, "sprite/Text");
			pnlIndictor = GameUtility.GetChild(root, "pnlIndictor");
			goNpcLeft = GameUtility.GetChild(root, "spNpcLeft").gameObject;
			goNpcRight = GameUtility.GetChild(root, "spNpcRight").gameObject;
			goShadowLeft = GameUtility.GetChild(root, "spShadowLeft").gameObject;
			goShadowRight = GameUtility.GetChild(root, "spShadowRight").gameObject;
			goClickNext = GameUtility.GetChild(root, "nav_click_next").gameObject;

			// Taps on any of the four panels around the hole, or on the sprite image, all go to
			// OnTouch.
			GameUtility.GetChildComponent<Button>(root, "pnlTop").onClick.AddListener(()=> {
				OnTouch();
			});
			GameUtility.GetChildComponent<Button>(root, "pnlRight").onClick.AddListener(() => {
				OnTouch();
			});
			GameUtility.GetChildComponent<Button>(root, "pnlBottom").onClick.AddListener(() => {
				OnTouch();
			});
			GameUtility.GetChildComponent<Button>(root, "pnlLeft").onClick.AddListener(() => {
				OnTouch();
			});
			GameUtility.GetChildComponent<Button>(root, "sprite/Image").onClick.AddListener(() => {
				OnTouch();
			});
			btnClose = GameUtility.GetChildComponent<Button>(root, "btnClose");
			// Skipping runs the builder's skip callback if one is set, tells RoleProxy to close
			// the tutorial and unloads the scene, without running Next.
			btnClose.onClick.AddListener(()=> {
				if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.skipCallback != null)
					SingletonAutoMono<NavHelpUtils>.getInstance().Builder.skipCallback();
				(Facade.RetrieveProxy("RoleProxy") as RoleProxy).closeNav();
				GameUtility.UnloadScene("NavHelpScene");
			});

			// The first step is drawn right away; later steps are drawn by the NEXT_DIALOGUE
			// notification.
			Show(root);
		}

		private void Show(GameObject root)
		{
			// A hole is cut only when a click position is set and taps are not what advances the
			// step; negativeInfinity marks an unset position.
			if (!SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.postion.Equals(Vector2.negativeInfinity) &&
				!SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Touch)
			{
				RectTransform screenSize = root.transform.GetComponent<RectTransform>();
				float screenWidth = screenSize.sizeDelta.x;
				float screenHeight = screenSize.sizeDelta.y;
				// width is the left panel's width, which is the hole's left edge measured from the
				// screen's left side, with the root centered. Example: a screen 1080 wide with a
				// hole at x 100 that is 200 wide gives 540 + 100 - 100 = 540, and the right panel
				// gets 1080 - 540 - 200 = 340.
				float width = screenWidth / 2
					+ SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.postion.x
					- SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.width / 2;
				// height is the top panel's height, with y pointing up. Example: a screen 1920
				// high with a hole at y 200 that is 100 high gives 960 - 200 - 50 = 710, and the
				// bottom panel gets 1920 - 710 - 100 = 1110.
				float height = screenHeight / 2
					- SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.postion.y
					- SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.height / 2;

				rtTop.sizeDelta = new Vector2(rtTop.sizeDelta.x, height);
				rtBottom.sizeDelta = new Vector2(rtBottom.sizeDelta.x, screenHeight - height - SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.height);
				rtLeft.sizeDelta = new Vector2(width, rtLeft.sizeDelta.y);
				rtRight.sizeDelta = new Vector2(screenWidth - width - SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.width, rtLeft.sizeDelta.y);
			}
			else
            {
				// With no hole, or when any tap advances the step, the top panel is stretched over
				// the whole screen so every tap reaches OnTouch. The other three panels keep their
				// current sizes.
				RectTransform screenSize = root.transform.GetComponent<RectTransform>();
				rtTop.sizeDelta = new Vector2(screenSize.sizeDelta.x, screenSize.sizeDelta.y);
			}
			// The close button is shown only for steps whose builder allows skipping, and this is
			// refreshed on every Show.
			btnClose.gameObject.SetActive(SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Skip);
			// Looked up before ShowText, which reads and writes mText.
			mText = GameUtility.GetChildComponent<Text>(root, "lblText");
			ShowText(SingletonAutoMono<NavHelpUtils>.getInstance().Builder);
			ShowSprite(SingletonAutoMono<NavHelpUtils>.getInstance().Builder);
			ShowIndicator(SingletonAutoMono<NavHelpUtils>.getInstance().Builder);
			// All four animation slots are hidden, and their current animation objects are handed
			// back to NavHelpUtils before ShowNPC and ShowShadow fetch new ones, so nothing from
			// the last step stays attached.
			goNpcLeft.SetActive(false);
			CacheNPC(goNpcLeft);
			goNpcRight.SetActive(false);
			CacheNPC(goNpcRight);
			goShadowLeft.SetActive(false);
			CacheNPC(goShadowLeft);
			goShadowRight.SetActive(false);
			CacheNPC(goShadowRight);
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.npc != null)
			{
				// Any direction other than LEFT, including FORWARD, uses the right-side NPC slot.
				if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.npc.Direction == NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
					ShowNPC(goNpcLeft, SingletonAutoMono<NavHelpUtils>.getInstance().Builder.npc);
				else
					ShowNPC(goNpcRight, SingletonAutoMono<NavHelpUtils>.getInstance().Builder.npc);
				goClickNext.gameObject.SetActive(true);
			}
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.shadow != null)
			{
				if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.shadow.Direction == NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
					ShowShadow(goShadowLeft, SingletonAutoMono<NavHelpUtils>.getInstance().Builder.shadow);
				else
					ShowShadow(goShadowRight, SingletonAutoMono<NavHelpUtils>.getInstance().Builder.shadow);
			}
			// Runs only after the whole step has been drawn.
			SingletonAutoMono<NavHelpUtils>.getInstance().Builder.onStepStart?.Invoke();
		}

		public override IList<string> ListNotificationInterests()
		{
			List<string> notifications = new List<string>();

			notifications.Add("NavHelpMediator.NEXT_DIALOGUE");
			notifications.Add("NavHelpMediator.WINDOW_OPEN");
			return notifications;
		}

		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case "NavHelpMediator.NEXT_DIALOGUE":
					Show(_root);
					break;
				case "NavHelpMediator.WINDOW_OPEN":
					// Advances only when a builder exists, it names a non-empty ClickEvent and the
					// body's text equals that event exactly.
					if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder != null &&
						!string.IsNullOrEmpty(SingletonAutoMono<NavHelpUtils>.getInstance().Builder.ClickEvent) &&
						notification.Body.ToString() == SingletonAutoMono<NavHelpUtils>.getInstance().Builder.ClickEvent)
					{
						Next();
					}
					break;
			}
		}

		private void ShowNPC(GameObject go, NavHelpUtils.NavNPC npc)
		{
			// The animation arrives through a callback, so the name and text labels below may be
			// set before the animation is attached.
			Transform t = GameUtility.GetChild(go, "animation");
			if (t != null)
            {
				SingletonAutoMono<NavHelpUtils>.getInstance().GetCachedNPC(npc.Skin, (GameObject npc_animation) => {
					// Parented under the slot with zeroed local position and rotation and unit
					// scale, so it sits at the slot's origin whatever transform it had in the
					// pool.
					npc_animation.transform.parent = t;
					npc_animation.transform.localPosition = Vector3.zero;
					npc_animation.transform.localRotation = Quaternion.Euler(Vector3.zero);
					npc_animation.transform.localScale = Vector3.one;
					Spine.Unity.SkeletonGraphic skeleton_graphic = npc_animation.GetComponent<Spine.Unity.SkeletonGraphic>();
					// Any color other than BLUE gets the red skin; track 0 loops the stand
					// animation.
					if (npc.Color == NavHelpUtils.NavHelpBuilder.NPCSkinColor.BLUE)
						skeleton_graphic.Skeleton.SetSkin("blue");
					else
						skeleton_graphic.Skeleton.SetSkin("red");
					skeleton_graphic.AnimationState.SetAnimation(0, "stand", true);
					skeleton_graphic.color = Color.white;
				});
            }
			GameUtility.GetChildComponent<Text>(go, "Name").text = npc.Name;
			Text txt = GameUtility.GetChildComponent<Text>(go, "lblText");
			// An empty text hides the NPC's own label instead of showing an empty box.
			if (string.IsNullOrEmpty(npc.Text))
			{
				txt.gameObject.SetActive(false);
			}
			else
			{
				txt.gameObject.SetActive(true);
				txt.text = npc.Text;
			}
			go.SetActive(true);
		}

		private void CacheNPC(GameObject go)
		{
			Transform t = GameUtility.GetChild(go, "animation");
			if (t != null)
			{
				// Each pass takes the first child, so the loop ends only if NavHelpUtils.CacheNPC
				// moves that child out of t. Each object is cached under its object name.
				while (t.childCount > 0)
				{
					GameObject npc_animation = t.GetChild(0).gameObject;
					SingletonAutoMono<NavHelpUtils>.getInstance().CacheNPC(npc_animation.name, npc_animation);
				}
            }
		}

		private void ShowShadow(GameObject go, NavHelpUtils.Shadow shadow)
		{
			Transform t = GameUtility.GetChild(go, "animation");
			if (t != null)
			{
				SingletonAutoMono<NavHelpUtils>.getInstance().GetCachedNPC(shadow.Skin, (GameObject npc_animation) => {
					npc_animation.transform.parent = t;
					npc_animation.transform.localPosition = Vector3.zero;
					npc_animation.transform.localRotation = Quaternion.Euler(Vector3.zero);
					npc_animation.transform.localScale = Vector3.one;
					Spine.Unity.SkeletonGraphic skeleton_graphic = npc_animation.GetComponent<Spine.Unity.SkeletonGraphic>();
					if (shadow.Color == NavHelpUtils.NavHelpBuilder.NPCSkinColor.BLUE)
						skeleton_graphic.Skeleton.SetSkin("blue");
					else
						skeleton_graphic.Skeleton.SetSkin("red");
					skeleton_graphic.AnimationState.SetAnimation(0, "stand", true);
					// Same setup as ShowNPC, but the animation is drawn in the transparent color
					// and gets no name or text labels.
					skeleton_graphic.color = ColorUtils.transparentColor;
				});
            }
			go.SetActive(true);
		}

		private void ShowText(NavHelpUtils.NavHelpBuilder builder)
		{
			// Without an NPC, the step's text goes to the speech sprite when a sprite position is
			// set, and to the main text box otherwise. With no text, all three text elements stay
			// hidden.
			if (builder.npc == null)
			{
				textBg.gameObject.SetActive(false);
				goClickNext.gameObject.SetActive(false);
				mText.gameObject.SetActive(false);
				if (!string.IsNullOrEmpty(builder.Text))
				{
					if (!builder.spritePosition.Equals(Vector2.negativeInfinity))
					{
						mSpriteText.text = builder.Text;
						RTLTextFixer.Create(mSpriteText);
					}
					else
					{
						textBg.gameObject.SetActive(true);
						goClickNext.gameObject.SetActive(true);
						mText.gameObject.SetActive(true);
						mText.alignment = TextAnchor.MiddleLeft;
						textBg.localScale = new Vector3(1, 1, 1);
						mText.text = builder.Text;
						RTLTextFixer.Create(mText);
					}
				}
			}
            else
			{
				// With an NPC, the background and the next marker are shown but mText stays
				// hidden, because ShowNPC writes the text into the NPC's own label. FORWARD
				// mirrors the background horizontally.
				textBg.gameObject.SetActive(true);
				goClickNext.gameObject.SetActive(true);
				mText.gameObject.SetActive(false);
				textBg.localScale = new Vector3(1, 1, 1);
				if (builder.npc !=null && builder.npc.Direction == NavHelpUtils.NavHelpBuilder.NPCDirection.FORWARD)
					textBg.localScale = new Vector3(-1, 1, 1);
            }
		}

		private void ShowSprite(NavHelpUtils.NavHelpBuilder builder)
        {
			if (!builder.spritePosition.Equals(Vector2.negativeInfinity))
            {
				sprite.gameObject.SetActive(true);
				sprite.localPosition = SingletonAutoMono<NavHelpUtils>.getInstance().Builder.spritePosition;
				// A sprite right of center is mirrored. Its Text child is mirrored again, which
				// cancels the parent's flip so the words still read forward.
				if (sprite.localPosition.x > 0)
                {
					sprite.localScale = new Vector3(-1, 1, 1);
					GameUtility.GetChild(sprite.gameObject, "Text").localScale = new Vector3(-1, 1, 1);
				}
				else
				{
					sprite.localScale = new Vector3(1, 1, 1);
					GameUtility.GetChild(sprite.gameObject, "Text").localScale = new Vector3(1, 1, 1);
				}
            }
            else
            {
				sprite.gameObject.SetActive(false);
            }
		}

		private void ShowIndicator(NavHelpUtils.NavHelpBuilder builder)
        {
            // The indicator is placed at the click position and, if it has an IndicatorAnimation,
            // sized to the hole.
            if (!SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.postion.Equals(Vector2.negativeInfinity))
            {
				pnlIndictor.gameObject.SetActive(true);
				pnlIndictor.localPosition = SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.postion;
				IndicatorAnimation indicatorAnimation = pnlIndictor.GetComponent<IndicatorAnimation>();
				if (indicatorAnimation != null)
					indicatorAnimation.SetSize(SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.width,
						SingletonAutoMono<NavHelpUtils>.getInstance().Builder.clickPosition.height);
			}
            else
            {
				pnlIndictor.gameObject.SetActive(false);
			}
        }

        private void OnTouch()
        {
			// onClose runs on every tap, even when the tap does not advance the step.
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.onClose != null)
				SingletonAutoMono<NavHelpUtils>.getInstance().Builder.onClose();
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Touch)
			{
				Next();
			}
		}

		private void Next()
        {
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.onStepEnd != null)
				SingletonAutoMono<NavHelpUtils>.getInstance().Builder.onStepEnd();
			// Progress is stored through RoleProxy only for steps marked Save whose Index is above
			// 0.
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Save && SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Index > 0)
			{
				(Facade.RetrieveProxy("RoleProxy") as RoleProxy).updateNav(SingletonAutoMono<NavHelpUtils>.getInstance().Builder.Index, false);
			}
			// Without a next builder the tutorial ends: the left and right NPC animations go back
			// to the pool and the scene is unloaded.
			if (SingletonAutoMono<NavHelpUtils>.getInstance().Builder.NextBuilder != null)
				SingletonAutoMono<NavHelpUtils>.getInstance().Builder.NextBuilder.Show();
            else
            {
				CacheNPC(goNpcLeft);
				CacheNPC(goNpcRight);
				GameUtility.UnloadScene("NavHelpScene");
			}
        }
    }
}
