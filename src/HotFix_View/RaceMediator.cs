/*
 * Runs the class selection and upgrade screen. The constructor wires the close button, the
 * level-up button and three class buttons, then reads the saved class from PlayerPrefs and calls
 * Show. Show swaps the background and builds a Card for the chosen class at its current level. It
 * highlights the class button through chained async sprite loads and then calls
 * UpdateHeroAttribute, which fills the stats, the per-level skill lines, the final-skill text and
 * the level-up cost. select_type, c_level_list and select_card are shared by the locale text
 * delegates, the level-up button and the level-up and locale-change handlers, which rebuild the
 * card and refresh the panels.
 */
using System;
using System.Collections.Generic;
using AMF;
using DG.Tweening;
using HotFix_Common;
using LockStep;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using TMPro;
using UI.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace HotFix_View
{
    public class RaceMediator : Mediator
    {
        public new const string NAME = "RaceMediator";
        private RaceProxy proxy;
        private int select_type;
        /// <summary>
        /// Card ids per class, indexed by select_type - 1, with select_type running from 1 to 3;
        /// for example, type 2 maps to 3002.
        /// </summary>
        private List<int> Race_id_list = new List<int> { 3001, 3002, 3003 };
        /// <summary>
        /// Spine prefab names per class, indexed like Race_id_list. UpdateHeroShow gives "Demon"
        /// the blue skin and the other two the red skin.
        /// </summary>
        private readonly string[] hero_skin_list = { "Templar", "Magic", "Demon" };
        private readonly string[] skill_list = { "", "skill0", "skill4", "attack1" };
        /// <summary>
        /// Button of the highlighted class. It stays null until the first Show, which uses that to
        /// tell the first selection apart from a switch between classes.
        /// </summary>
        private Button select_type_btn_;
        private GameObject _root;
        /// <summary>
        /// Per-level upgrade requirements. Its Count is treated as the maximum level, and entry
        /// [Level] holds the money cost of the next level.
        /// </summary>
        private JArray BossLevelReqData;
        
        private GameObject attPanel;
        private GameObject levelPnl;
        private Card select_card;
        private Image ImgIcon;
        /// <summary>
        /// Level entries of the selected card. Every entry but the last fills itemLevelPnl1 onward,
        /// and the last entry is the final skill shown in itemLevelPnl6.
        /// </summary>
        private List<CardLevel> c_level_list;
        private Text levelskillPnl;
        private GameObject hero_spine;
        private GameObject bossShowView;
        AnimationPlay levelUpAnimation;
        /// <summary>
        /// Background of the last shown class, hidden again when another class is shown.
        /// </summary>
        private Image OldBg;
        public RaceMediator(GameObject root)
        : base(NAME)
        {
            _root = root;
            // Transform.Find returns null for a missing child, so reading .gameObject throws if
            // attPanel, levelPnl or sp_hero is absent from the scene.
            attPanel = _root.transform.Find("attPanel").gameObject;
            levelPnl = _root.transform.Find("levelPnl").gameObject;
            hero_spine = _root.transform.Find("sp_hero").gameObject;
            
            //关闭
            GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose").onClick.AddListener(delegate
            {
                GameUtility.UnloadScene("RaceScene");
            });
            //升级
            GameUtility.GetChildComponent<Button>(root, "btnLevelUp").onClick.AddListener(delegate
            {
                // Reads select_type at click time. The panels refresh only when
                // RACE_LEVEL_UP_SUCCESS arrives.
                proxy.level_up(select_type);
            });
            
            // LocaleForText calls these delegates to rebuild the texts after a locale change,
            // reading whichever card select_card holds at that moment.
            GameUtility.GetChildComponent<LocaleForText>(attPanel, "attSpeedPnl/lblVal").getTextMethodDelegate = UpdateAttSpeed;
            GameUtility.GetChildComponent<LocaleForText>(attPanel, "scPnl/lblVal").getTextMethodDelegate = UpdateAtkDistanceDescription;
            
            ImgIcon = GameUtility.GetChildComponent<Image>(root, "btnLevelUp/imgGold");
            
            //职业选择
            for (int i = 1; i < 4; i++)
            {
                var btnSelect = GameUtility.GetChildComponent<Button>(root, "racePnl/btnRace" + i);
                btnSelect.onClick.AddListener(delegate
                {
                    // The class number is taken from the last character of the button name, so
                    // btnRace3 gives 3. btnSelect is declared inside the loop, so each listener
                    // captures its own button.
                    int type = int.Parse(btnSelect.name.Substring(btnSelect.name.Length - 1));
                    // A click on the class that is already selected does nothing.
                    if (select_type != type)
                    {
                        Show(type);
                    }
                });
            }
            
            // GetInt returns 0 when the key is absent, and that case falls back to class 1.
            int race = PlayerPrefs.GetInt("SelectRace");
            if (race == 0)
            {
                race = 1;
            }

            // The proxy must be fetched before BossLevelReqData is read and before Show, since
            // both use proxy.info.
            proxy = (RaceProxy)Facade.RetrieveProxy("RaceProxy");
            //获取boss每阶段升级需求
            BossLevelReqData = proxy.info.BossLevelReqData;
            
            levelskillPnl = _root.transform.Find("levelPnl/itemLevelPnl6").GetComponent<Text>();
            levelskillPnl.GetComponent<LocaleForText>().getTextMethodDelegate = UpdateCardDesc;
            // c_level_list is still null at this point, so this first call returns an empty
            // string.
            levelskillPnl.text = UpdateCardDesc();
            
            Show(race);
            
            // Removed again in OnRemove.
            LocaleManager.onLocaleChangeDelegate += OnLocaleChange;
            
            levelUpAnimation = _root.transform.Find("PS_LevelUp").GetComponent<AnimationPlay>();
            // Stopped at start. HandleNotification plays it after each successful level-up.
            levelUpAnimation.Stop();
        }

        public void Update()
        {

        }
        
        /// <summary>
        /// Returns the description of the last level entry, which is the final skill. For zh-cn a
        /// localized lock tip is placed on the line before it, and for ar-eg the label's Arabic fix
        /// runs before returning. Wrapping is switched on so the text grows in height, which
        /// UpdateHeroAttribute relies on when it sizes the label.
        /// </summary>
        private string UpdateCardDesc()
        {
            if (c_level_list != null)
            {
                levelskillPnl.horizontalOverflow = HorizontalWrapMode.Wrap;
                if (LocaleManager.GetCurrentLocale() == "zh-cn")
                {
                    return LocaleManager.GetStringById(LocaleManager.SYSTEM, "Race", "SkillLockTips") + "\n" + c_level_list[c_level_list.Count-1].desc;
                }
                if (LocaleManager.GetCurrentLocale() == "ar-eg")
                {
                    levelskillPnl.GetComponent<LocaleForText>().ArabicTextFix();
                }
                return c_level_list[c_level_list.Count-1].desc;
            }
            return "";
        }
        
        private string UpdateAtkDistanceDescription()
        {
            if (select_card != null)
            {
                return select_card._unit_basc.AtkDistanceDescription;
            }

            return "";
        }
        
        /// <summary>
        /// For example, an attack speed of 1.5 gives "1.5" followed by the localized seconds unit.
        /// </summary>
        private string UpdateAttSpeed()
        {
            if (select_card != null)
            {
                return select_card._unit_basc.unitAtkSpeed.ToString() + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Second");
            }

            return "";
        }

        /// <summary>
        /// c_level_list and select_card are set before the highlight and UpdateHeroAttribute,
        /// because the locale delegates and UpdateHeroAttribute read them.
        /// </summary>
        private void Show(int type)
        {
            if (OldBg != null)
            {
                OldBg.gameObject.SetActive(false);
            }
            // If no background exists for this type, the previous one stays hidden and OldBg keeps
            // pointing at it.
            var imgBg = _root.transform.Find("bgPanel/imgBg"+type);
            if (imgBg != null)
            {
                OldBg = imgBg.GetComponent<Image>();
                OldBg.gameObject.SetActive(true);
            }
            
            //英雄升级信息
            RaceDetail raceInfo = proxy.info.GetRaceById(type);
            //英雄等级对应卡牌信息
            Card card = new Card(raceInfo.Level, 1, Race_id_list[type - 1]);
            //当前等级英雄升级列表
            c_level_list = card._base.cardLevelList;
            select_card = card;
            
            if (card != null)
            {
                //初始激活类型对象有值
                if (select_type_btn_ != null)
                {
                    // The class is chosen at once, so level-up and the next click act on it while
                    // the old button's sprites load.
                    int old_type = select_type;
                    select_type = type;
                    // The loads are nested. First the old button's normal sprite loads, then its
                    // normal text sprite, then the new button's selected sprites and the hero. The
                    // hero only changes once the first two loads have finished.
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + old_type, _root, delegate(Sprite sprite)
                    {
                        //上一个选中的图片
                        GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + old_type).sprite = sprite;
                        //上一个选中文字图片隐藏
                        GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + old_type + "/imgSelect").gameObject.SetActive(false);
                
                        //激活英雄选中状态
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + old_type, _root, delegate(Sprite sprite1)
                        {
                            GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (old_type) + "/imgText").sprite = sprite1;
                
                            // A later click has chosen another class, whose own loads highlight it.
                            if (select_type != type) return;
                            // The guard above ensures select_type still equals type here, so the
                            // highlight goes to the class clicked last.
                            select_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "racePnl/btnRace" + (select_type));
                            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + select_type + "_select", _root, (sprite2) =>
                            {
                                GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type)).sprite = sprite2;
                            }, ".png");
                            GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type) + "/imgSelect").gameObject.SetActive(true);
                            SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_type + "_select", _root, delegate(Sprite sprite2)
                            {
                                GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type) + "/imgText").sprite = sprite2;
                            }, ".png");
                            UpdateHeroShow(hero_skin_list[select_type-1]);
                        }, ".png");
                    }, ".png");
                }
                else
                {
                    // First call, made from the constructor. There is no previous button to reset,
                    // so the new one is highlighted at once.
                    select_type = type;
                    select_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "racePnl/btnRace" + (select_type));
                    
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_" + select_type + "_select", _root, (sprite) =>
                    {
                        GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type)).sprite = sprite;
                    }, ".png");
                    GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type) + "/imgSelect").gameObject.SetActive(true);
                    SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "race_text_race_" + select_type + "_select", _root, delegate(Sprite sprite)
                    {
                        GameUtility.GetChildComponent<Image>(_root, "racePnl/btnRace" + (select_type) + "/imgText").sprite = sprite;
                    }, ".png");
                    UpdateHeroShow(hero_skin_list[select_type-1]);
                }
                
                UpdateHeroAttribute(raceInfo, card);
            }
        }
        
        /// <summary>
        /// Fills the stat, level and cost panels from the card and RaceDetail. Show, the level-up
        /// notification and the locale change all call it.
        /// </summary>
        private void UpdateHeroAttribute(RaceDetail raceInfo, Card card)
        {
            // An attack speed of zero is shown as "-" instead of a number.
            if (card._unit_basc.unitAtkSpeed == 0)
            {
                GameUtility.GetChildComponent<Text>(attPanel, "attSpeedPnl/lblVal").text = "-";
            }
            else
            {
                GameUtility.GetChildComponent<Text>(attPanel, "attSpeedPnl/lblVal").text = card._unit_basc.unitAtkSpeed.ToString() + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Second");
            }
            
            GameUtility.GetChildComponent<Text>(attPanel, "scPnl/lblVal").text = card._unit_basc.AtkDistanceDescription;
            GameUtility.GetChildComponent<Text>(attPanel, "attPnl/lblVal").text = card._unit_basc.unitAtkDescription;
            GameUtility.GetChildComponent<Text>(attPanel, "hpPnl/lblVal").text = card._unit_basc.unitHp.ToString();
            // Maps entry i to itemLevelPnl(i+1) for every entry but the last. Entries with an
            // index below Level are unlocked; for example, Level 2 unlocks itemLevelPnl1 and
            // itemLevelPnl2 and locks the rest.
            for (int i = 0; i < c_level_list.Count - 1; i++)
            {
                var itemLevelPnl = levelPnl.transform.Find("itemLevelPnl" + (i + 1)).GetComponent<Text>();
                if (i < raceInfo.Level)
                {
                    itemLevelPnl.GetComponent<SkillCheckOn>().SetSkillLock(false);
                    itemLevelPnl.color = new Color32(159, 255, 159, 255);
                }
                else
                {
                    itemLevelPnl.GetComponent<SkillCheckOn>().SetSkillLock(true);
                    itemLevelPnl.color = new Color32(118, 199, 255, 255);
                }

                itemLevelPnl.text = c_level_list[i].desc;
                
                LocaleForText localeForText = itemLevelPnl.GetComponent<LocaleForText>();
                // Lets the label read this entry's text again when the locale changes.
                localeForText.getTextMethodDelegate = c_level_list[i].Desc;
                localeForText.ArabicTextFix();
            }
            
            
            levelskillPnl.text = UpdateCardDesc();
            var rectTransform = levelskillPnl.GetComponent<RectTransform>();
            
            var rect = levelskillPnl.GetComponent<RectTransform>().rect;
                    
            // The height is set after the text, so the wrapped final-skill text fits its
            // preferredHeight while the width stays the same.
            rectTransform.sizeDelta = new Vector2(rect.width, levelskillPnl.preferredHeight);
            
            Image imgSkillRace = GameUtility.GetChildComponent<Image>(_root, "imgRace");
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "race_level_" + raceInfo.Id + "_select", imgSkillRace, delegate(Sprite sprite)
            {
                imgSkillRace.sprite = sprite;
            }, ".png");
            // The final skill counts as unlocked from level 6 upward.
            if (raceInfo.Level >= 6)
            {
                levelskillPnl.GetComponent<SkillCheckOn>().SetSkillLock(false);
                levelskillPnl.color = new Color32(159, 255, 159, 255);
            }
            else
            {
                levelskillPnl.GetComponent<SkillCheckOn>().SetSkillLock(true);
                levelskillPnl.color = new Color32(118, 199, 255, 255);
            }
            

            var btnLevelUp = GameUtility.GetChildComponent<Button>(_root, "btnLevelUp");
            var imgText = GameUtility.GetChildComponent<TextMeshProUGUI>(btnLevelUp.gameObject, "imgText");
            // A level at or past the last requirement entry counts as maxed: the cost is hidden,
            // the full label shows and the button is disabled. Otherwise BossLevelReqData[Level]
            // gives the next step's cost; for example, Level 0 reads entry 0.
            if (raceInfo.Level >= BossLevelReqData.Count)
            {
                ImgIcon.gameObject.SetActive(false);
                GameUtility.GetChild(btnLevelUp.gameObject, "lblGold").gameObject.SetActive(false);
                imgText.gameObject.SetActive(false);
                GameUtility.GetChildComponent<TextMeshProUGUI>(btnLevelUp.gameObject, "imgFull").gameObject.SetActive(true);
                imgText.transform.localPosition = new Vector3(0f, 7.0f, 0f);
                btnLevelUp.enabled = false;
            }
            else
            {
                ImgIcon.gameObject.SetActive(true);
                GameUtility.GetChild(btnLevelUp.gameObject, "lblGold").gameObject.SetActive(true);
                imgText.gameObject.SetActive(true);
                GameUtility.GetChildComponent<TextMeshProUGUI>(btnLevelUp.gameObject, "imgFull").gameObject.SetActive(false);
                btnLevelUp.enabled = true;
                // RewardItem turns the "money" string into the icon and amount shown on the
                // button.
                var info = new RewardItem(((JObject) BossLevelReqData[raceInfo.Level]).Value<string>("money"));
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, info.icon, ImgIcon, delegate(Sprite sprite)
                {
                    ImgIcon.sprite = sprite;
                    ImgIcon.SetNativeSize();
                }, ".png");
                
                GameUtility.GetChildComponent<TextMeshProUGUI>(btnLevelUp.gameObject, "lblGold").text = info.Amount.ToString();
            }
        }

        /// <summary>
        /// Replaces the hero preview. It destroys the previous holder, creates a new holder under
        /// sp_hero, and loads the Spine graphic into it asynchronously at four times scale, looping
        /// the "stand" animation.
        /// </summary>
        private void UpdateHeroShow(string name)
        {
            if (bossShowView != null)
            {
                UnityEngine.Object.Destroy(bossShowView);
            }
            bossShowView = new GameObject();
            bossShowView.transform.SetParent(hero_spine.GetComponent<Transform>(),false);
            SpineUtils.AddToUIAsync(bossShowView, ABManager.PrefabCommon, name, delegate(SkeletonGraphic sa)
            {
                sa.transform.SetParent(bossShowView.transform,false);
                sa.transform.localScale = Vector3.one * 4;
                if (name.Equals("Demon"))
                {
                    sa.Skeleton.SetSkin("blue");
                }
                else
                {
                    sa.Skeleton.SetSkin("red");
                }
                sa.AnimationState.SetAnimation(0, "stand", true);
            },"skeletongraphicdefault");
        }
        
        /// <summary>
        /// Rebuilds the card for the current class so the level texts pick up the new locale.
        /// </summary>
        private void OnLocaleChange()
        {
            var raceInfo = proxy.info.GetRaceById(select_type);
            var card = new Card(raceInfo.Level, 1, Race_id_list[select_type - 1]);
            c_level_list = card._base.cardLevelList;
            UpdateHeroAttribute(raceInfo, card);
        }
        
        public override IList<string> ListNotificationInterests()
        {
            List<string> attentionList = new List<string>();
            attentionList.Add("RACE_LEVEL_UP_SUCCESS");

            return attentionList;
        }

        /// <summary>
        /// After a level-up, plays the success sound, rebuilds the card at the new level and
        /// refreshes the panels. It then advances novice quest "2" by 1 and plays the level-up
        /// effect.
        /// </summary>
        public override void HandleNotification(INotification notification)
        {
            if (notification.Name == "RACE_LEVEL_UP_SUCCESS")
            {
                AudioManager.Am.PlaySound("upgrade_success.wav");
                var raceInfo = proxy.info.GetRaceById(select_type);
                var card = new Card(raceInfo.Level, 1, Race_id_list[select_type - 1]);
                c_level_list = card._base.cardLevelList;
                UpdateHeroAttribute(raceInfo, card);

                //更新新手任务进度
                QuestProxy qproxy = (QuestProxy) Facade.RetrieveProxy("QuestProxy");
                qproxy.updateNovice("2", 1);
                
                levelUpAnimation.Play(1f);
            }
        }
        /// <summary>
        /// Unhooks the locale listener added in the constructor, so a removed mediator is no longer
        /// called.
        /// </summary>
        public override void OnRemove()
        {
            LocaleManager.onLocaleChangeDelegate -= OnLocaleChange;
        }
    }
}
