/*
 * Drives the settings window through the shared Game harness. Each test clicks objects by their
 * scene path, waits with RunUntil on the text dump from Show, and reads component state through
 * Player.Find or the requests recorded by Sent. The sound switches and the quality choice are
 * checked again after Restart wipes the in-memory state and boots from saved data. The language
 * list is opened only while GAME_PLATFORM is set. The gift code window is reached through the
 * profile screen. Each assertion passes the current dump as its failure message, so a timeout
 * prints what was on screen.
 */
using PureMVC.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace HotFix.Tests
{
    public class SetupTests
    {
        /// <summary>
        /// Path prefix of the settings window's rows: the quality buttons, the sound channels, the
        /// locale row and the profile button all sit under it.
        /// </summary>
        const string Group = "SetupScene/Canvas/frmWindow/group/";
        const string CdkWindow = "CdkScene/Canvas/frmWindow/";

        /// <summary>
        /// A line counts when it is the path itself or the path followed by a space and its text or
        /// markers, so a child does not match: with only a line for Group + "locale/lblLocale",
        /// Shows(game, Group + "locale") is false.
        /// </summary>
        static bool Shows(Game game, string path) => game.Show().Split('\n').Any(l => l == path || l.StartsWith(path + " "));

        /// <summary>
        /// Callers take the third quality button being listed as the window being ready.
        /// </summary>
        static void OpenSetup(Game game)
        {
            game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnSetup");
            Assert.True(game.RunUntil(() => Shows(game, Group + "quality/Btn_3")), game.Show());
        }

        /// <summary>The game quit and started again on its saved data: the saved login goes on to the main screen.</summary>
        static void Restart(Game game)
        {
            // Engine, registry and item manager are cleared before Player.Boot so nothing from the
            // first run stays in memory; what the settings show afterwards can then only come from
            // the saved data.
            Engine.Reset();
            Registry.Clear();
            HotFix_Common.ItemManager.Instance.Clear();
            Player.Boot();
            Assert.True(game.RunUntil(() => game.Loaded("RealmScene")), game.Show());
            game.Click("RealmScene/Canvas/btnGo");
            // The main screen counts as reached only once the loading scene has gone as well, with
            // a limit of 20 passed to RunUntil.
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("LoadingGame1Scene"), 20), game.Show());
        }

        /// <summary>
        /// A channel is off only when both its slider is at 0 and the switch's toggle knob sits at
        /// x = -50; switched on, the knob moves to 50, as the first test checks.
        /// </summary>
        static bool IsOff(string channel) =>
            Player.Find(Group + channel + "/Slider").GetComponent<Slider>().value == 0
            && Player.Find(Group + channel + "/btnSwitch/toggle").transform.localPosition.x == -50;

        /// <summary>
        /// Null when the Image has no sprite.
        /// </summary>
        static string Sprite(string path) => Player.Find(path).GetComponent<Image>().sprite?.name;

        [Fact]
        public void TheSoundSwitchesAndTheQualityKeepTheirStateAcrossARestart()
        {
            using var game = new Game();
            game.ToMain();
            OpenSetup(game);
            foreach (var channel in new[] { "imgBgm", "imgVoice", "imgEffect" }) game.Click(Group + channel + "/btnSwitch");
            game.Click(Group + "quality/Btn_3");
            // The chosen quality button's icon takes the select sprite while the others keep the
            // plain one.
            Assert.True(game.RunUntil(() => IsOff("imgBgm") && IsOff("imgVoice") && IsOff("imgEffect") && Sprite(Group + "quality/Btn_3/icon") == "sp_icon_1_select.png"), game.Show());
            Assert.Equal("sp_icon_1.png", Sprite(Group + "quality/Btn_1/icon"));

            Restart(game);
            OpenSetup(game);
            Assert.True(game.RunUntil(() => IsOff("imgBgm") && IsOff("imgVoice") && IsOff("imgEffect") && Sprite(Group + "quality/Btn_3/icon") == "sp_icon_1_select.png"), game.Show());
            // The third quality button is stored under DisplayQualitySetting.KeyQuality as 2.
            Assert.Equal(2, XMLManage.Instance.getIntValue(DisplayQualitySetting.KeyQuality));

            // Switched on again, the music comes back at its saved volume.
            game.Click(Group + "imgBgm/btnSwitch");
            Assert.True(game.RunUntil(() => Player.Find(Group + "imgBgm/btnSwitch/toggle").transform.localPosition.x == 50), game.Show());
            // The slider returns to AudioManager.DefaultMusicVolume rather than the 0 it showed
            // while off.
            Assert.Equal(AudioManager.DefaultMusicVolume, Player.Find(Group + "imgBgm/Slider").GetComponent<Slider>().value);
            Assert.Equal("on", XMLManage.Instance.getVal(AudioManager.KeyMusicSwitch));
        }

        [Fact]
        public void TheLanguageListSwitchesTheLocaleAndTheTextsFollow()
        {
            using var game = new Game();
            game.ToMain();
            // The quest tab is opened first so its countdown label is already on screen; after
            // each switch that same label must change language without being reopened.
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnQuest");
            Assert.True(game.RunUntil(() => game.Show().Contains("mainScene/Canvas/tempPnl/QuestView/lblTime \"Refreshes in ")), game.Show());
            // Opens the settings with GAME_PLATFORM set to Local, checks the locale row shows was,
            // picks row index from the language list, then checks the row shows shown and the list
            // has closed.
            void Pick(int index, string was, string shown)
            {
                // Only the Local and AD channels offer the language.
                Environment.SetEnvironmentVariable("GAME_PLATFORM", "Local");
                // The variable is cleared in finally so a failed wait cannot leave Local set for
                // later tests, such as the one checking that other channels hide the row.
                try
                {
                    OpenSetup(game);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
                }
                Assert.Contains(Group + "locale/lblLocale/Text \"" + was + "\"", game.Show());
                game.Click(Group + "locale/lblLocale");
                Assert.True(game.RunUntil(() => Shows(game, "SetupScene/Canvas/LocaleSelectView/dataPnl/localePnl/" + index + "/lblLocale")), game.Show());
                // Row index - 1 carries the selection mark: in the first pick row 0 is the current
                // English, in the second row 1 is the current Chinese.
                Assert.True(Shows(game, "SetupScene/Canvas/LocaleSelectView/dataPnl/localePnl/" + (index - 1) + "/imgSelect"));
                game.Click("SetupScene/Canvas/LocaleSelectView/dataPnl/localePnl/" + index);
                // No RunUntil: the label must show the new language right after the click.
                Assert.Contains(Group + "locale/lblLocale/Text \"" + shown + "\"", game.Show());
                Assert.False(Shows(game, "SetupScene/Canvas/LocaleSelectView"));
            }
            Pick(1, "English", "简体中文");
            Assert.Equal("zh-cn", PlayerPrefs.GetString("locale"));
            Assert.Contains("mainScene/Canvas/tempPnl/QuestView/lblTime \"刷新倒计时 ", game.Show());

            game.Click("SetupScene/Canvas/frmWindow/btnClose");
            game.Click("mainScene/Canvas/bottomPlane/btnPanel/btnMain");
            Assert.True(game.RunUntil(() => Shows(game, "mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn")), game.Show());
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"5级解锁。\"")), game.Show());

            // Arabic: the inn's draws left (the number in its own order), the arena's rank name and the
            // locked race's alert, from its tables.
            game.Click("AlertScene/Canvas/window/btnOk");
            Pick(2, "简体中文", "العربية");
            Assert.Equal("ar-eg", PlayerPrefs.GetString("locale"));
            game.Click("SetupScene/Canvas/frmWindow/btnClose");
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/leftBtnPnl/InnBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("LootRewardView(Clone)/btnPnl/btnBuy5/lblTips \"10 :مويلا يقبتملا\"")), game.Show());
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgArenaBtn");
            Assert.True(game.RunUntil(() => game.Show().Contains("ArenaScene/Canvas/LadderBg/ArenaLadderPnl/lblName \"الذهب\"")), game.Show());
            game.Click("ArenaScene/Canvas/itemList/arena_item_3");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"اِبلغ رتبة البلاتين في الساحة لفتح هذا العرق.\"")), game.Show());
        }

        [Fact]
        public void OnOtherChannelsTheLanguageRowIsHidden()
        {
            using var game = new Game();
            game.ToMain();
            OpenSetup(game);
            // Without GAME_PLATFORM the locale row is not listed at all, while the profile button
            // in the same group still is.
            Assert.False(Shows(game, Group + "locale"));
            Assert.True(Shows(game, Group + "playerInfo/btnPlayerInfo"));
        }

        /// <summary>From the main screen through the settings and the profile to the gift code window.</summary>
        static void OpenGiftCode(Game game)
        {
            game.ToMain();
            OpenSetup(game);
            game.Click(Group + "playerInfo/btnPlayerInfo");
            Assert.True(game.RunUntil(() => Shows(game, "PlayerInfoScene/Canvas/infoPnl/btnCdk")), game.Show());
            game.Click("PlayerInfoScene/Canvas/infoPnl/btnCdk");
            Assert.True(game.RunUntil(() => Shows(game, CdkWindow + "btnOk")), game.Show());
        }

        [Fact]
        public void TheGiftCodeWindowSendsTheTypedCodeAndRefusesAnEmptyOne()
        {
            using var game = new Game();
            OpenGiftCode(game);

            game.Click(CdkWindow + "btnOk");
            // The always-false condition just lets the game run for 0.3 so any request would have
            // been sent.
            game.RunUntil(() => false, 0.3f);
            Assert.Empty(game.Sent("cdk.getCDK"));

            game.Type(CdkWindow + "lblCdk", "GIFT-2024");
            game.Click(CdkWindow + "btnOk");
            // The input listed with no quoted text means it was cleared once the reply came.
            Assert.True(game.RunUntil(() => game.Show().Contains(CdkWindow + "lblCdk [input]")), game.Show());
            Assert.Equal("GIFT-2024", (string)Assert.Single(game.Sent("cdk.getCDK"))["cdkey"]);
            game.Click(CdkWindow + "btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("CdkScene") && Shows(game, "PlayerInfoScene/Canvas/infoPnl/btnCdk")), game.Show());
        }

        [Fact]
        public void ARefusedGiftCodeStaysForEditing()
        {
            using var game = new Game();
            // The reply is set before the window opens; errorno 1 inside a reply with error code 0
            // brings the generic alert.
            game.Answer("cdk.getCDK", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"errorno\":1}}");
            OpenGiftCode(game);
            game.Type(CdkWindow + "lblCdk", "USED-1");
            game.Click(CdkWindow + "btnOk");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Unknown error.\"")), game.Show());
            Assert.Contains(CdkWindow + "lblCdk \"USED-1\" [input]", game.Show());
        }
    }
}
