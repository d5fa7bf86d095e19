/*
 * Shows one player's row on the 3v3 result screen. Awake resolves the child widgets by path, and
 * assigning playerScorePacket fills the name and head once and hides the tower panel in LAB_BATTLE
 * and THREE_BATTLE rooms. Update then rewrites every stat text from the stored packet each frame,
 * marks the local player's row and reveals the MVP badge for a winning MVP.
 */
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Patterns;

namespace HotFix_Common
{
    public class LogResult3V3PlayerView : MonoBehaviour
    {
        Text txtName;
        Image imgHead;
        Image imgHeadFrame;
        Image imgMy;
        Text txtKillTimes;
        Text txtDieTimes;
        Text txtDestroyTowerTimes;
        Text txtScore;
        Text txtCardAmount;
        Text txtKillUnitAmount;
        Text txtTdRounds;
        Transform Tower;

        Image ImageMvp;

        /// <summary>
        /// Stays null until the property is set, which keeps Update from writing anything before
        /// then.
        /// </summary>
        Packet.GameResultPacket.Types.PlayerScorePacket m_playerScorePacket;
        public Packet.GameResultPacket.Types.PlayerScorePacket playerScorePacket
        {
            get
            {
                return m_playerScorePacket;
            }
            // Must be assigned after Awake, because txtName is used here without a null check. The
            // nickname and avatar arrive as bytes and are decoded as UTF-8.
            set
            {
                m_playerScorePacket = value;
                txtName.text = m_playerScorePacket.NickName.ToStringUtf8();

                PlayerHeadUtils.Set(gameObject, m_playerScorePacket.Avatar.ToStringUtf8(), m_playerScorePacket.Frame.ToString(), 0);

                if (Tower != null)
                {
                    // In these two room types the tower panel is hidden; in all others it keeps
                    // its current active state.
                    if (GameData.g_GameType == Packet.RoomType.LAB_BATTLE|| GameData.g_GameType == Packet.RoomType.THREE_BATTLE)
                    {
                        Tower.gameObject.SetActive(false);
                    }
                }
            }
        }

        void Awake()
        {
            txtName = GameUtility.GetChildComponent<Text>(gameObject, "txtName");
            imgHead = GameUtility.GetChildComponent<Image>(gameObject, "imgHead");
            imgHeadFrame = GameUtility.GetChildComponent<Image>(gameObject, "imgHead/Image");
            imgMy = GameUtility.GetChildComponent<Image>(gameObject, "imgMy");
            txtKillTimes = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlKill/imgKill/Text");
            txtKillUnitAmount = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlKillUnit/imgKillUnit/Text");
            txtDieTimes = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlDead/imgDead/Text");
            txtDestroyTowerTimes = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlTower/imgTower/Text");
            // Holds the panel itself rather than its text, so the setter can hide the whole panel.
            Tower = GameUtility.GetChild(gameObject, "pnlDetail/pnlTower");
            txtScore = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlKda/imgKda/Text");
            txtCardAmount = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlCard/imgCard/Text");
            txtTdRounds = GameUtility.GetChildComponent<Text>(gameObject, "pnlDetail/pnlRounds/imgRounds/Text");

            ImageMvp = GameUtility.GetChildComponent<Image>(gameObject, "pnlDetail/pnlKda/imgMvp");
            // The badge starts hidden and is shown only from Update.
            if (ImageMvp != null)
            {
                ImageMvp.gameObject.SetActive(false);
            }
        }


        void Update()
        {
            // Each widget is checked on its own, so a row missing a child path simply leaves that
            // text unset.
            if (m_playerScorePacket != null)
            {
                if (txtKillTimes != null)
                {
                    txtKillTimes.text = m_playerScorePacket.KillTimes.ToString();
                }
                if (txtDieTimes != null)
                {
                    txtDieTimes.text = m_playerScorePacket.DieTimes.ToString();
                }
                if (txtDestroyTowerTimes != null)
                {
                    txtDestroyTowerTimes.text = m_playerScorePacket.DestroyTowerTimes.ToString();
                }
                if (txtScore != null)
                {
                    // Score arrives in tenths and is shown with one decimal: 57 shows as 5.7.
                    txtScore.text = ((float)m_playerScorePacket.Score / 10f).ToString("F1");
                }
                if (txtCardAmount != null)
                {
                    // The card text shows KillUnitEnergy.
                    txtCardAmount.text = m_playerScorePacket.KillUnitEnergy.ToString();
                }
                if (txtKillUnitAmount != null)
                {
                    txtKillUnitAmount.text = m_playerScorePacket.KillUnitAmount.ToString();
                }
                if(txtTdRounds!=null){
                    txtTdRounds.text = m_playerScorePacket.TdRounds.ToString();
                }

                if (imgMy != null)
                {
                    // Compares the local player's GUID from RoleProxy with the packet's player id
                    // on every frame.
                    if (((RoleProxy)Facade.Instance.RetrieveProxy("RoleProxy")).Data.info.GUID == m_playerScorePacket.PlayerId)
                    {
                        imgMy.gameObject.SetActive(true);
                    }
                    else
                    {
                        imgMy.gameObject.SetActive(false);
                    }
                }

                // Nothing hides the badge again, so once shown it stays visible for this row.
                if (ImageMvp != null && m_playerScorePacket.Mvp == 1 && m_playerScorePacket.Win == 1)
                {
                    ImageMvp.gameObject.SetActive(true);
                }

            }
        }
    }
}
