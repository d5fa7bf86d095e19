/*
 * Shows a matchmaking wait window that counts up from when it was built and lets the player
 * cancel. The constructor wires the close button to send ArenaMediator.MATCH_CANCEL, shows the
 * static WaitTime estimate when it is positive, and stores the start time in Unix seconds. The
 * mediator gets no frame callback of its own, so its owner must call Update every frame to refresh
 * the clock. After 60 seconds it reports a timeout through JsonLocalManage once per instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using HotFix_Common;

namespace HotFix_View {
    public class BattleWaitMediator : Mediator {
        public new const string NAME = "BattleWaitMediator";

        private Text m_txtTimeS;
        private Text m_txtTimeM;
        private Text m_txtWaitTime;

        /// <summary>
        /// Start time in whole seconds since 1970 UTC, taken in the constructor; ShowTime subtracts
        /// it from the current time.
        /// </summary>
        private long m_lStartStamp;

        private GameObject _root;

        /// <summary>
        /// Static, so it must be set before the mediator is built; the constructor reads it only
        /// once, and zero or less leaves lblWaitTime untouched.
        /// </summary>
        public static int WaitTime;
        /// <summary>
        /// Guards the timeout report so it is sent once per mediator, not once per frame after 60
        /// seconds.
        /// </summary>
        bool b_SendError = false;
        public BattleWaitMediator(GameObject root) : base(NAME) {
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;

            GameUtility.GetChildComponent<Button>(_root, "btnClose").onClick.AddListener(delegate {SendNotification(ArenaMediator.MATCH_CANCEL);});

            m_txtTimeS = GameUtility.GetChildComponent<Text>(_root, "lblTimeS");
            m_txtTimeM = GameUtility.GetChildComponent<Text>(_root, "lblTimeM");
            m_txtWaitTime = GameUtility.GetChildComponent<Text>(_root, "lblWaitTime");

            if(WaitTime > 0) {
                // For the "ar-eg" locale the time goes in front of the label text, so the pieces
                // read in the right order right to left.
                if (LocaleManager.GetCurrentLocale()== "ar-eg") {
                    m_txtWaitTime.text = DateFormatUtils.ToMinuteSeconds(WaitTime) + LocaleManager.GetStringById(LocaleManager.SYSTEM, "BattleWait", "EstimateTime");
                }else{
                    m_txtWaitTime.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "BattleWait", "EstimateTime") + DateFormatUtils.ToMinuteSeconds(WaitTime);
                }
                
            }

            m_lStartStamp = Convert.ToInt64((DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        /// <summary>
        /// The list is empty, so PureMVC routes no notifications here and HandleNotification does
        /// nothing.
        /// </summary>
        public override IList<string> ListNotificationInterests() {
            return new List<string>();
        }

        public override void HandleNotification(INotification notification) {
            string name = notification.Name;
        }

        void ShowTime() {
            var now = Convert.ToInt64((DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
            int nShowTime = (int)(now - m_lStartStamp);

            // Splits elapsed seconds into minutes and remaining seconds, e.g. 125 s gives minutes
            // 2 and seconds "05", since D2 pads to two digits.
            int minutes = (int)Math.Floor((nShowTime / ((float)60)));

            m_txtTimeS.text = string.Format("{0:D2}", nShowTime - minutes * 60);
            m_txtTimeM.text = string.Format("{0:D}", minutes);

            // Fires on the first frame at or past 60 s; the flag keeps later frames from repeating
            // it.
            if (nShowTime >= 60 && !b_SendError) {
                JsonLocalManage.Instance.Change("Battle Matching Timeout, Exceeding 60 seconds", "Timeout", NAME);
                b_SendError = true;
            }
        }

        public void Update() {
            ShowTime();
        }
    }
}
