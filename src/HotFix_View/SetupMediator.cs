/*
 * Builds a settings window with a close button, an optional language picker, three audio rows,
 * three quality buttons and a player-info shortcut. Each audio row (music, effect, voice) pairs a
 * slider with an on/off switch whose state persists through XMLManage. Its value handler updates
 * the icon, the slider and the AudioManager volume, and SetButton restyles the switch and greys
 * the slider. The window starts at _window_h and loses _item_h for each row that gets hidden. Both
 * the locale row and the player-info row can be hidden. The locale list fills in from an async
 * prefab load, which OnRemove cancels through bRemove.
 */
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using SDKBase;
using BeldelixServiceBinder;
using UnityEngine.SceneManagement;

namespace HotFix_View
{
	public class SetupMediator : Mediator
	{
        public new const string NAME = "SetupMediator";


        private UnityEngine.GameObject imgBgm;
        private UnityEngine.GameObject imgEffect;
        private UnityEngine.GameObject imgVoice;
        private Image SelectImg;
        private Button BtnPlayerInfo;
        private Button BtnLocale;
        /// <summary>
        /// Set by OnRemove and checked by the async locale-prefab callback. A callback that lands
        /// after removal then builds nothing.
        /// </summary>
        private bool bRemove =false;

        private GameObject _root;
        private GameObject _LocaleSelectView;
        private GameObject _SelectlocaleItem;
        /// <summary>
        /// Full window height; each hidden row subtracts _item_h. On a platform other than Local or
        /// AD, with PlayerInfoScene loaded, the height is 1180 - 160 - 160 = 860.
        /// </summary>
        private float _window_h = 1180f;
        private float _item_h = 160f;

        public SetupMediator(GameObject root) :base(NAME)
        {
            _root = root;
            var btnClose = GameUtility.GetChildComponent<Button>(root, "frmWindow/btnClose");
            btnClose.onClick.AddListener(()=> { GameUtility.UnloadScene("SetupScene");});
            
            // The picker panel is optional. If it is absent, _LocaleSelectView stays null, no
            // locale items are built, and the locale button click does nothing.
            Transform localSelectTF = _root.transform.Find("LocaleSelectView");
            if (localSelectTF != null)
            {
                _LocaleSelectView = localSelectTF.gameObject;
            }

            if (_LocaleSelectView != null)
            {
                Button btnClose2 = _LocaleSelectView.transform.Find("dataPnl/btnClose").GetComponent<Button>();
                btnClose2.onClick.AddListener(()=> { _LocaleSelectView.SetActive(false); });

                // The prefab arrives asynchronously, so by then the mediator may have been
                // removed.
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "localeItem",  (obj) => {
                    if (bRemove)
                    {
                        return;
                    }
                    Transform localePnl = _LocaleSelectView.transform.Find("dataPnl/localePnl");
                    // One list item is created per entry in LocaleManager.Locale_Desc, in index
                    // order.
                    int count = LocaleManager.Locale_Desc.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string info = LocaleManager.GetCurrentLocaleDescByIndex(i);
                        var item = GameObject.Instantiate(obj);
                        item.transform.Find("lblLocale").GetComponent<Text>().text = info;
                        // The index is stored in the object name and parsed back in the click
                        // handler. A lambda capturing the for-loop variable would see one shared i
                        // for every item.
                        item.name = i.ToString();
                        item.GetComponent<Button>().onClick.AddListener(()=> {
                            int t = int.Parse(item.name);
                            // Tapping the locale that is already active only closes the picker.
                            // Any other locale moves the tick, switches the language and updates
                            // the locale button text.
                            if (t != LocaleManager.GetCurrentLocaleIndex())
                            {
                                if (_SelectlocaleItem != null)
                                {
                                    _SelectlocaleItem.transform.Find("imgSelect").gameObject.SetActive(false);
                                }

                                LocaleManager.ChangeLocale(LocaleManager.Locale[t]);
                                // BtnLocale is assigned only at the end of the constructor. This
                                // line runs on a click, after it has been set.
                                BtnLocale.transform.Find("Text").GetComponent<Text>().text = LocaleManager.GetCurrentLocaleDesc();
                                item.transform.Find("imgSelect").gameObject.SetActive(true);
                                _SelectlocaleItem = item;
                            }
                            _LocaleSelectView.SetActive(false);
                            });
                        // Every item starts without the tick. The one matching the current locale
                        // index gets it and becomes _SelectlocaleItem, so a later change can clear
                        // it.
                        item.transform.Find("imgSelect").gameObject.SetActive(false);
                        if (i == LocaleManager.GetCurrentLocaleIndex())
                        {
                            item.transform.Find("imgSelect").gameObject.SetActive(true);
                            _SelectlocaleItem = item;
                        }
                        // worldPositionStays is false, so the item keeps its prefab-local layout
                        // under the panel.
                        item.GetComponent<Transform>().SetParent(localePnl.GetComponent<Transform>(), false);
                    }
                });
            }

            var frmWindow = root.transform.Find("frmWindow");
            var group = frmWindow.Find("group");
            imgBgm = group.Find("imgBgm").gameObject;
            imgVoice = group.Find("imgVoice").gameObject;
            imgEffect = group.Find("imgEffect").gameObject;


            group.Find("locale").gameObject.SetActive(true);

            SDKBase.Platform currentChannel = SDKManager.Instance.GetPlatformId();


            // The locale row stays visible only on the Local and AD platforms. Elsewhere it is
            // hidden and the window shrinks by one row.
            if (currentChannel == SDKBase.Platform.Local || currentChannel == SDKBase.Platform.AD)
            {
                group.Find("locale").gameObject.SetActive(true);
            }
            else
            {
                _window_h = _window_h - _item_h;
                group.Find("locale").gameObject.SetActive(false);
            }




            // The height is applied here and again after the player-info row is checked. Only the
            // second value is final.
            frmWindow.GetComponent<RectTransform>().sizeDelta = new Vector2(frmWindow.GetComponent<RectTransform>().sizeDelta.x, _window_h);
            //groupPnl初始化
            var bgmSliderView = imgBgm.GetComponent<SliderView>();
            var effectSliderView = imgEffect.GetComponent<SliderView>();
            var voiceSliderView = imgVoice.GetComponent<SliderView>();
            // Stored volumes are read with AudioManager defaults for keys never saved.
            var musicVal = XMLManage.Instance.getFloatValue(AudioManager.KeyMusicVolume, AudioManager.DefaultMusicVolume);
            var effectVal = XMLManage.Instance.getFloatValue(AudioManager.KeyEffectVolume, AudioManager.DefaultEffectVolume);
            var voiceVal = XMLManage.Instance.getFloatValue(AudioManager.KeyVoiceVolume, AudioManager.DefaultVoiceVolume);



            bgmSliderView.AddValueChangedListener(OnMusicValueChanged);
            // The listener is attached first and then the saved volume is applied. If the switch
            // is "off", the row is greyed and the live volume drops to 0 while the saved volume is
            // left alone.
            OnMusicValueChanged(musicVal);
            if (XMLManage.Instance.getVal(AudioManager.KeyMusicSwitch) == "off")
            {
                SetButton(imgBgm, false);
                OnMusicValueChanged(0);
            }
            else
            {
                SetButton(imgBgm, true);
            }
            imgBgm.transform.Find("btnSwitch").GetComponent<Button>().onClick.AddListener(() =>
            {
                // An empty value counts as on, since the switch was never saved. Switching back on
                // reloads the saved volume instead of keeping the 0 used while off.
                if (XMLManage.Instance.getVal(AudioManager.KeyMusicSwitch) == "on" || XMLManage.Instance.getVal(AudioManager.KeyMusicSwitch) == "")
                {
                    XMLManage.Instance.Change(AudioManager.KeyMusicSwitch, "off");
                    SetButton(imgBgm, false);
                    OnMusicValueChanged(0);
                }
                else
                {
                    XMLManage.Instance.Change(AudioManager.KeyMusicSwitch, "on");
                    SetButton(imgBgm, true);
                    musicVal = XMLManage.Instance.getFloatValue(AudioManager.KeyMusicVolume, AudioManager.DefaultMusicVolume);
                    OnMusicValueChanged(musicVal);

                }
            });







            // Same switch logic as music, except the saved value is applied before the slider
            // listener is attached.
            OnEffectValueChanged(effectVal);
            effectSliderView.AddValueChangedListener(OnEffectValueChanged);
            if (XMLManage.Instance.getVal(AudioManager.KeyEffectSwitch) == "off")
            {
                SetButton(imgEffect, false);
                OnEffectValueChanged(0);
            }
            else
            {
                SetButton(imgEffect, true);
            }
            imgEffect.transform.Find("btnSwitch").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (XMLManage.Instance.getVal(AudioManager.KeyEffectSwitch) == "on" || XMLManage.Instance.getVal(AudioManager.KeyEffectSwitch) == "")
                {
                    XMLManage.Instance.Change(AudioManager.KeyEffectSwitch, "off");
                    SetButton(imgEffect, false);
                    OnEffectValueChanged(0);
                }
                else
                {
                    XMLManage.Instance.Change(AudioManager.KeyEffectSwitch, "on");
                    SetButton(imgEffect, true);
                    effectVal = XMLManage.Instance.getFloatValue(AudioManager.KeyEffectVolume, AudioManager.DefaultEffectVolume);
                    OnEffectValueChanged(effectVal);
                }
            });







            // Same switch logic as music for the voice row.
            voiceSliderView.AddValueChangedListener(OnVoiceValueChanged);
            OnVoiceValueChanged(voiceVal);

            if (XMLManage.Instance.getVal(AudioManager.KeyVoiceSwitch) == "off")
            {
                SetButton(imgVoice, false);
                OnVoiceValueChanged(0);
            }
            else
            {
                SetButton(imgVoice, true);
            }
            imgVoice.transform.Find("btnSwitch").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (XMLManage.Instance.getVal(AudioManager.KeyVoiceSwitch) == "on" || XMLManage.Instance.getVal(AudioManager.KeyVoiceSwitch) == "")
                {
                    XMLManage.Instance.Change(AudioManager.KeyVoiceSwitch, "off");
                    SetButton(imgVoice, false);
                    OnVoiceValueChanged(0);
                }
                else
                {
                    XMLManage.Instance.Change(AudioManager.KeyVoiceSwitch, "on");
                    SetButton(imgVoice, true);
                    voiceVal = XMLManage.Instance.getFloatValue(AudioManager.KeyVoiceVolume, AudioManager.DefaultVoiceVolume);
                    OnVoiceValueChanged(voiceVal);
                }
            });















            var qualityPnl = group.Find("quality").gameObject;
            // The saved quality is an index from 0 to 2, while the buttons are named Btn_1 to
            // Btn_3. A saved value of 1 highlights Btn_2's icon.
            var display = XMLManage.Instance.getIntValue(DisplayQualitySetting.KeyQuality, 0);
            for (int i = 0; i < 3; ++i)
            {
                int index = i + 1;
                if (i == display)
                {
                    Image imgCur = qualityPnl.transform.Find("Btn_" + index + "/icon").GetComponent<Image>();
                    SelectImg = imgCur;
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_1_select", imgCur, (sprite) => { imgCur.sprite = sprite; });
                }
                Button btn =  qualityPnl.transform.Find("Btn_" + index).GetComponent<Button>();
                btn.onClick.AddListener(() =>
                {
                    // The quality number comes from the last character of the button name, so
                    // "Btn_3" gives 3. ChangeDisplayQuality then receives index 2.
                    int type = Int32.Parse(btn.name.Substring(btn.name.Length - 1));
                    // SelectImg is null only if the saved quality was outside 0 to 2. In that case
                    // no icon is swapped, but the quality still changes.
                    if (SelectImg != null)
                    {

                        // The new highlight is loaded only after the old icon is reset. SelectImg
                        // moves at once, so a quick second tap resets this icon and its pending
                        // highlight is skipped. The quality change below is applied immediately.
                        Image imgOld = SelectImg;
                        Image imgCur = qualityPnl.transform.Find("Btn_" + type + "/icon").GetComponent<Image>();
                        SelectImg = imgCur;
                        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_1", imgOld, (sprite) => {
                            imgOld.sprite = sprite;
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_1_select", imgCur, (sprite1) => { if (SelectImg == imgCur) imgCur.sprite = sprite1; });
                        });
                       
                    }


                    DisplayQualitySetting.ChangeDisplayQuality(type - 1);
                });

            }


            var playerInfoPnl = group.Find("playerInfo");
            BtnPlayerInfo = playerInfoPnl.Find("btnPlayerInfo").GetComponent<Button>();
            // The setup scene is unloaded first. An already loaded PlayerInfoScene is kept and the
            // other scenes are unloaded; otherwise PlayerInfoScene is loaded additively.
            BtnPlayerInfo.onClick.AddListener(() => {
                GameUtility.UnloadScene("SetupScene");
                // Comparing the returned scene's name with the requested name is how this code
                // checks that the scene is loaded.
                if (SceneManager.GetSceneByName("PlayerInfoScene").name == "PlayerInfoScene")
                {
                    GameUtility.UnloadOthersScene("PlayerInfoScene");
                }
                else
                {
                    SimpleLoader.LoadSceneAsync("PlayerInfoScene", null, LoadSceneMode.Additive, false);
                }
            });

            // While BattleScene is loaded, the player-info button is greyed and its Button
            // component disabled so it ignores clicks.
            Scene scene = SceneManager.GetSceneByName("BattleScene");
            if (scene.name == "BattleScene")
            {
                BtnPlayerInfo.GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                BtnPlayerInfo.enabled = false;
            }
            else
            {
                BtnPlayerInfo.GetComponent<Image>().material = null;
                BtnPlayerInfo.enabled = true;
            }

            var playerInfo =  group.Find("playerInfo");
            Scene scenePlayerInfo = SceneManager.GetSceneByName("PlayerInfoScene");
            // If PlayerInfoScene is already open, the shortcut row is hidden and the window
            // shrinks by another row.
            if (scenePlayerInfo.name == "PlayerInfoScene")
            {
                if (playerInfo != null)
                {
                    _window_h = _window_h - _item_h;
                    playerInfo.gameObject.SetActive(false);
                }
            }
            else
            {
                if (playerInfo != null)
                {
                    playerInfo.gameObject.SetActive(true);
                }
            }
            
            frmWindow.GetComponent<RectTransform>().sizeDelta = new Vector2(frmWindow.GetComponent<RectTransform>().sizeDelta.x, _window_h);
            BtnLocale = group.Find("locale/lblLocale").GetComponent<Button>();
            BtnLocale.transform.Find("Text").GetComponent<Text>().text = LocaleManager.GetCurrentLocaleDesc();
            BtnLocale.onClick.AddListener(() => {
                // UnityEngine.Object's bool conversion is false both when the picker was never
                // found and when it has been destroyed.
                if (_LocaleSelectView)
                {
                    _LocaleSelectView.SetActive(true);
                }
            });

        }


        /// <summary>
        /// A value of 0 shows the muted icon, and anything else shows the normal one. The slider
        /// and the AudioManager music volume are then set to the same value.
        /// </summary>
        private void OnMusicValueChanged(float value)
        {
            if (value == 0)
            {
                // The icon sprite loads asynchronously, so it may appear after the slider and
                // volume have already changed.
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_music_off", imgBgm, (sprite) => {
                    imgBgm.transform.Find("icon").GetComponent<Image>().sprite = sprite;
                });
            }
            else
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_music", imgBgm, (sprite) => {
                    imgBgm.transform.Find("icon").GetComponent<Image>().sprite = sprite;
                });
            }
            imgBgm.transform.Find("Slider").GetComponent<Slider>().value = value;
            AudioManager.Am.ChangeMusicVolume(value);
        }

        /// <summary>
        /// Same pattern as OnMusicValueChanged for the effect icon, slider and volume.
        /// </summary>
        private void OnEffectValueChanged(float value)
        {
            if (value == 0)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_effect_off", imgEffect, (sprite) => {
                    imgEffect.transform.Find("icon").GetComponent<Image>().sprite = sprite;

                });
            }
            else
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_effect", imgEffect, (sprite) => {
                    imgEffect.transform.Find("icon").GetComponent<Image>().sprite = sprite;

                });
            }
            imgEffect.transform.Find("Slider").GetComponent<Slider>().value = value;
            AudioManager.Am.ChangeEffectVolume(value);
        }


        /// <summary>
        /// Same pattern as OnMusicValueChanged for the voice icon, slider and volume.
        /// </summary>
        private void OnVoiceValueChanged(float value)
        {
            if (value == 0)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_voice_off", imgVoice, (sprite) => {
                    imgVoice.transform.Find("icon").GetComponent<Image>().sprite= sprite;
                });
                
            }
            else
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "sp_icon_voice", imgVoice, (sprite) => {
                    imgVoice.transform.Find("icon").GetComponent<Image>().sprite = sprite;
                });
            
            }
            imgVoice.transform.Find("Slider").GetComponent<Slider>().value = value;
            AudioManager.Am.ChangeVoiceVolume(value);
        }

        /// <summary>
        /// Casts the sender to RadioButton and uses its id as an index into LocaleManager.Locale.
        /// </summary>
        private void OnLocalChanged(object radioButton)
        {
            LocaleManager.ChangeLocale(LocaleManager.Locale[((RadioButton)radioButton).id]);
        }

        /// <summary>
        /// Restyles one audio row's switch. On moves the handle to x = 50, loads the on sprites,
        /// enables the slider and clears the handle and fill materials. Off moves the handle to x =
        /// -50, loads the off sprites, disables the slider and applies the shared Gray material.
        /// Volume is not touched here.
        /// </summary>
        private void SetButton(GameObject btn, bool bOn)
        {
            var toggle= GameUtility.GetChildComponent<Image>(btn, "btnSwitch/toggle");
            var frame= GameUtility.GetChildComponent<Image>(btn, "btnSwitch/switch_on");
            if (bOn)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Toggle_Switch_On_Handle", toggle, (sprite) => {
                    toggle.sprite = sprite;
                    toggle.transform.localPosition = new Vector2(50, toggle.transform.localPosition.y);
                    

                });
               
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Toggle_Switch_On_Frame", frame, (sprite) => {
                    frame.sprite = sprite;
                   
                }, 100, 1, SpriteMeshType.Tight, new Vector4(34, 0, 34, 0));
                btn.transform.Find("Slider").GetComponent<Slider>().enabled = true;
                btn.transform.Find("Slider/Handle Slide Area/Handle").GetComponent<Image>().material = null;
                // Iterating a Transform visits its direct children, so each Image under
                // Slider/Fill loses the grey material.
                foreach ( Transform child in btn.transform.Find("Slider/Fill"))
                {
                    child.GetComponent<Image>().material = null;
                }
            }
            else
            {
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Toggle_Switch_Off_Handle", toggle, (sprite) => {
                    toggle.sprite = sprite;
                    toggle.transform.localPosition = new Vector2(-50, toggle.transform.localPosition.y);


                });
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Toggle_Switch_Off_Frame", frame, (sprite) => {
                    frame.sprite = sprite;
                }, 100, 1, SpriteMeshType.Tight, new Vector4(34, 0, 34, 0));
                btn.transform.Find("Slider").GetComponent<Slider>().enabled = false;
                btn.transform.Find("Slider/Handle Slide Area/Handle").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                foreach (Transform child in btn.transform.Find("Slider/Fill"))
                {
                    child.GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                }

            }

           
        }



        /// <summary>
        /// Only raises the flag read by the pending locale callback. Button listeners added in the
        /// constructor stay attached.
        /// </summary>
        public override void OnRemove()
        {
            bRemove = true;
		}

		/// <summary>
		/// No notifications are registered, so HandleNotification below never matches a case.
		/// </summary>
		public override IList<string> ListNotificationInterests ()
		{
			List<string> list = new List<string> ();

			return list;
		}

		public override void HandleNotification(INotification notification)
		{
            switch (notification.Name)
			{
				default:
					break;
			}
		}
	}
}
