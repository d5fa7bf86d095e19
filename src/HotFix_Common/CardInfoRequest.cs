/*
 * Holds one shared request for the card-detail view: Show records the card id and optional
 * callback, then starts an additive load of the detail scene. The scene is loaded only when no
 * request is already marked as showing and no mediator named "CardInfoMediator" is registered. The
 * scene side can then read CardId and Callback from Instance.
 */
using System;
using UnityEngine.SceneManagement;
using PureMVC.Patterns;

namespace HotFix_Common
{
    public class CardInfoRequest
    {
        /// <summary>
        /// Created on first use through the double-checked lock in Instance.
        /// </summary>
        private static CardInfoRequest _instance;
        private static object _lock = new object();

        private Action m_callback;
        /// <summary>
        /// Set to true by Show when it starts a load; Show never clears it, so it stays true until
        /// a caller sets IsShow to false.
        /// </summary>
        private bool m_bShow;
        private int m_cardID;

        public Action Callback
        {
            get { return m_callback; }
        }

        public int CardId
        {
            get { return m_cardID; }
        }


        public bool IsShow
        {
            get { return m_bShow; }
            set { m_bShow = value; }
        }

        public static CardInfoRequest Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CardInfoRequest();
                        }
                    }
                }

                return _instance;
            }
        }

        public CardInfoRequest() { }

        /// <summary>
        /// Id and callback are overwritten on every call, even while the scene is already open, so
        /// that scene can read the latest request. The result is always true.
        /// </summary>
        public bool Show(int card_id, Action callback = null)
        {

            m_cardID = card_id;
            m_callback = callback;

            // Two guards against loading the scene twice: the flag covers a load that is still in
            // progress, and the mediator lookup covers a scene that is already open.
            if(!m_bShow && Facade.Instance.RetrieveMediator("CardInfoMediator") == null)
            {
                m_bShow = true;
                SimpleLoader.LoadSceneAsync("CardInfoScene", null, LoadSceneMode.Additive, false);
            }

            return true;
        }
    }
}
