/*
 * Plays the multiplayer screens against the server that Game runs: mode unlocks by level, friend
 * invitations, a room shared with a second player, matching into a battle, invitations arriving
 * through the heartbeat, and the chaos panel. ToMultiplayer logs in at a chosen level by rewriting
 * the saved login answer, then opens the mode screen and, with a page, the friends room. Other
 * opens its own socket to the same lobby and speaks the game's packet framing, so a test can play
 * the other side of a room and read each packet the room sends it. Reads on Other block until a
 * packet comes or the socket times out, so each test reads exactly as many packets as its step
 * produces. Some tests change process-wide state such as environment variables or the current
 * culture and put it back afterwards.
 */
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Packet;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The multiplayer screen, its rooms, matching and the chaos panel, played through the launcher with the lobby of the server stand-in.</summary>
    public class RoomTests
    {
        /// <summary>
        /// Prefix of the room scene's objects in the shown hierarchy.
        /// </summary>
        const string Room = "RoomScene/Canvas/";

        /// <summary>Logs in at the level, opens the multiplayer screen and, with a page, that page's room with friends.</summary>
        static Game ToMultiplayer(int level, int page = 0)
        {
            var game = new Game();
            // The saved login answer holds level 3; replacing that text sets the level that the
            // mode unlocks are checked against.
            game.Answer("role.login", game.Read("role.login").Replace("\"level\":3", "\"level\":" + level));
            // A short delay before the lobby reports a match keeps matching tests quick; tests
            // that need the wait window open set it to 30 seconds.
            game.Server.MatchDelay = TimeSpan.FromMilliseconds(200);
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene")), game.Show());
            // Page 0 stops on the mode screen; a page opens its friends room and waits until the
            // logged-in player's slot is shown.
            if (page > 0)
            {
                game.Click("MultiplayerScene/Canvas/btnPage" + page);
                game.Click("MultiplayerScene/Canvas/btnFriend");
                Assert.True(game.RunUntil(() => game.Show().Contains(Room + "pnlPlayers/pnlPlayer(Clone)/txtName \"Hero\"")), game.Show());
            }
            return game;
        }

        /// <summary>The room the game's room helper is in (registered under the default mediator name).</summary>
        static int RoomId() => ((HotFix_Common.RoomHelper)PureMVC.Patterns.Facade.Instance.RetrieveMediator(PureMVC.Patterns.Mediator.NAME)).RoomId;

        /// <summary>A second player of the lobby on a socket, sending and reading NetPackets as TCPClientUtils does.</summary>
        sealed class Other : IDisposable
        {
            readonly TcpClient tcp = new TcpClient();

            public Other(Game game)
            {
                tcp.Connect(IPAddress.Loopback, game.Server.LobbyPort);
                // A five-second read timeout makes a packet that never comes fail the test instead
                // of hanging it.
                tcp.ReceiveTimeout = 5000;
            }

            /// <summary>
            /// The defaults make a 1v1 room at app version 100; every packet carries the same
            /// second player, id 5003, so the room always sees one identity from this socket.
            /// </summary>
            public void Send(RoomCommand command, int roomId, RoomType type = RoomType.RoomType_1V1, int appVersion = 100)
            {
                var packet = new RoomPacket { Command = command, RoomId = roomId, RoomType = type, AppVersion = appVersion };
                packet.Players.Add(new PlayerPacket { PlayerId = 5003, NickName = ByteString.CopyFromUtf8("Mira"), Avatar = ByteString.CopyFromUtf8("2"), Frame = 1 });
                // Each NetPacket is written with a length prefix and carries the serialized room
                // packet as its OpData.
                new NetPacket { OpCode = OpCode.Room, OpData = packet.ToByteString() }.WriteDelimitedTo(tcp.GetStream());
            }

            /// <summary>
            /// Blocks until one whole delimited NetPacket arrives and unwraps its room packet; the
            /// OpCode is not checked.
            /// </summary>
            public RoomPacket Read() => RoomPacket.Parser.ParseFrom(NetPacket.Parser.ParseDelimitedFrom(tcp.GetStream()).OpData);

            public void Dispose() => tcp.Dispose();
        }

        [Fact]
        public void TheMultiplayerModesOpenAtTheirLevelsFromTheConfig()
        {
            // Level 5 opens quick match, but the friends room of page 2 needs level 6, so the
            // alert is shown and the room scene never loads.
            using var game = ToMultiplayer(5);
            game.Click("MultiplayerScene/Canvas/btnFast");
            Assert.Contains("MultiplayerScene/Canvas/SelectTroop/btn_ok", game.Show());
            game.Click("MultiplayerScene/Canvas/btnPage2");
            game.Click("MultiplayerScene/Canvas/btnFriend");
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Unlocks at level 6.\"")), game.Show());
            Assert.False(game.Loaded("RoomScene"));
        }

        [Fact]
        public void AFriendOnlineAndOfTheLevelIsInvitedToTheRoom()
        {
            using var game = new Game();
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The friend's level is raised to 9 and her last-online stamp set to now, so she
            // counts as online and of the room's level and gets an invite button.
            game.Answer("friend.getListByRoom", game.Read("friend.getListByRoom").Replace("\"level\":4", "\"level\":9").Replace("1760003600", now.ToString()));
            game.Answer("role.login", game.Read("role.login").Replace("\"level\":3", "\"level\":9"));
            game.ToMain();
            game.Click("mainScene/Canvas/tempPnl/MainChallengeView/btnPnl/imgDLDBtn");
            Assert.True(game.RunUntil(() => game.Loaded("MultiplayerScene")), game.Show());
            game.Click("MultiplayerScene/Canvas/btnPage3");
            game.Click("MultiplayerScene/Canvas/btnFriend");
            const string mira = Room + "friendPnl/friendList/Viewport/Content/5003/";
            // Also waits for a room id, because the invitation carries it.
            Assert.True(game.RunUntil(() => game.Show().Contains(mira + "btnInvite") && RoomId() > 0), game.Show());
            Assert.Contains(mira + "txtOnline \"Online\"", game.Show());
            Assert.Contains(Room + "friendPnl/pnlTitle/lblPage \"(1/1)\"", game.Show());
            game.Click(mira + "btnInvite");
            Assert.True(game.RunUntil(() => game.Sent("friend.invite").Count == 1));
            var invite = game.Sent("friend.invite")[0];
            Assert.Equal((5003, RoomId(), (int)RoomType.RoomType_1V1), ((int)invite["d_guid"], (int)invite["roomId"], (int)invite["roomType"]));
        }

        [Fact]
        public void TheOwnerSeesASecondPlayerJoinPickARaceGetReadyAndIsKicked()
        {
            using var game = ToMultiplayer(9, 3);
            using var mira = new Other(game);
            // Joins the owner's room from the second socket; the first packet back answers the
            // join.
            mira.Send(RoomCommand.Join, RoomId());
            Assert.Equal(RoomCommand.Join, mira.Read().Command);
            Assert.True(game.RunUntil(() => game.Show().Contains(Room + "pnlPlayers/pnlPlayer(Clone)/txtName \"Mira\"")), game.Show());
            var go = Player.Get(Room + "friendPnl/btnGo").GetComponent<UnityEngine.UI.Button>();
            // Go stays disabled while the joined player is not ready.
            Assert.False(go.interactable);

            // While she is not ready, the owner refreshes the friend list by pulling it, once the
            // list that the join refreshed is in.
            game.RunUntil(() => false, 1);
            // Counts the list requests so far, so the pull can be shown to add exactly one.
            var asked = game.Sent("friend.getListByRoom").Count;
            // Dragging the list down 100 units brings up the release tip; the drop then asks for
            // the list again.
            Player.Run("drag " + Room + "friendPnl/friendList 0 -100", TextWriter.Null);
            Assert.True(game.RunUntil(() => game.Show().Contains(Room + "friendPnl/lblDragTips \"Release to refresh\"")), game.Show());
            Player.Run("drop " + Room + "friendPnl/friendList", TextWriter.Null);
            Assert.Equal(asked + 1, game.Sent("friend.getListByRoom").Count);

            // The owner picks the last troop's race; the room tells the other player.
            game.Click(Room + "troopList/3v3_troop_item(Clone)");
            var race = mira.Read();
            Assert.Equal(RoomCommand.Room_Update_All, race.Command);
            // The first player's race is no longer 0 once the pick reaches the room.
            Assert.NotEqual(0, race.Players[0].Race);

            mira.Send(RoomCommand.Ready, RoomId());
            // Reads away the answer to Ready so that the next read is the kick.
            mira.Read();
            Assert.True(game.RunUntil(() => go.interactable));

            game.Click(Room + "pnlPlayers/pnlPlayer(Clone)/btnRemove");
            Assert.Equal(RoomCommand.Kick, mira.Read().Command);
            Assert.True(game.RunUntil(() => !game.Show().Contains("pnlPlayer(Clone)/txtName \"Mira\"")), game.Show());
        }

        [Fact]
        public void AnInvitationThroughTheHeartbeatOpensTheRoomToReadyCancelAndLeave()
        {
            using var game = new Game();
            using var mira = new Other(game);
            // The second player creates a 3v3 room first, so the invitation points at a room that
            // exists in the lobby.
            mira.Send(RoomCommand.Create, 0, RoomType.RoomType_3V3);
            var room = mira.Read().RoomId;
            game.ToMain();
            Invited(game, room, 4);
            // On a device whose numbers take a decimal comma, the game still sends its version as 100.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The join happens inside try, so the culture is restored even when the wait fails.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                game.Click("AlertScene/Canvas/window/btnOk");
                Assert.True(game.RunUntil(() => game.Show().Contains(Room + "friendPnl/btnReady")), game.Show());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(RoomCommand.Room_Update_All, mira.Read().Command);
            var show = game.Show();
            Assert.Contains("txtName \"Mira\"", show);
            Assert.Contains("txtName \"Hero\"", show);
            // Only the room's creator gets a Go button; the invited player gets ready and cancel
            // instead.
            Assert.DoesNotContain(Room + "friendPnl/btnGo", show);

            game.Click(Room + "friendPnl/btnReady");
            // Index 1 is the logged-in player, who joined after the room's creator.
            Assert.Equal(1, mira.Read().Players[1].Ready);
            Assert.True(game.RunUntil(() => game.Show().Contains(Room + "friendPnl/btnCancel")), game.Show());
            game.Click(Room + "friendPnl/btnCancel");
            Assert.Equal(0, mira.Read().Players[1].Ready);
            Assert.True(game.RunUntil(() => game.Show().Contains(Room + "friendPnl/btnReady")), game.Show());

            game.Click(Room + "InfoPlane/btnClose");
            Assert.True(game.RunUntil(() => game.Loaded("mainScene") && game.Loaded("MultiplayerScene") && !game.Loaded("RoomScene")), game.Show());
            var left = mira.Read();
            // After the leave the update lists only the creator.
            Assert.Equal((RoomCommand.Room_Leave, 1), (left.Command, left.Players.Count));
        }

        [Fact]
        public void AMatchShowsTheWaitCanBeCancelledAndHandsOverToTheBattle()
        {
            using var game = ToMultiplayer(9, 3);
            // Thirty seconds keeps the wait window up while its text and close button are checked.
            game.Server.MatchDelay = TimeSpan.FromSeconds(30);
            game.Click(Room + "friendPnl/btnGo");
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWaitScene/Canvas/frmWindow/lblWaitTime \"Expected wait: 00:31\"")), game.Show());
            game.Click("BattleWaitScene/Canvas/frmWindow/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("BattleWaitScene")), game.Show());

            // Back to 200 ms, so the second Go is matched at once and goes on to load the battle.
            game.Server.MatchDelay = TimeSpan.FromMilliseconds(200);
            game.Click(Room + "friendPnl/btnGo");
            Assert.True(game.RunUntil(() => game.Loaded("BattleScene") && game.Show().Contains("Battle2V2LoadScene/Canvas/redPnl/redPnl2/lblName \"AI 4\"")), game.Show());
            // The battle's init packet holds four players, the logged-in player first.
            Assert.Equal(4, UDPManager.Instance.gameInitPacket.Players.Count);
            Assert.Equal("Hero", UDPManager.Instance.gameInitPacket.Players[0].NickName.ToStringUtf8());
            Assert.Contains("GameEnter", game.Server.LobbyPackets);
        }

        [Fact]
        public void AQuickMatchFromTheTroopPickerWaitsAndReportsATimeoutAfterAMinute()
        {
            using var game = ToMultiplayer(9);
            game.Server.MatchDelay = TimeSpan.FromSeconds(30);
            game.Click("MultiplayerScene/Canvas/btnFast");
            game.Click("MultiplayerScene/Canvas/SelectTroop/group/Toggle2");
            game.Click("MultiplayerScene/Canvas/SelectTroop/btn_ok");
            Assert.True(game.RunUntil(() => game.Loaded("BattleWaitScene")), game.Show());
            // Toggle2 picks race 2, which the picker stores in PlayerPrefs.
            Assert.Equal(2, UnityEngine.PlayerPrefs.GetInt("MultiplaySelectRace"));
            var wait = PureMVC.Patterns.Facade.Instance.RetrieveMediator("BattleWaitMediator");
            // Reads the mediator's private start stamp by reflection; subtracting 61 below makes
            // the elapsed time 61, past the 60 seconds named in the timeout entry, and shows 1 in
            // the minutes label.
            var start = typeof(HotFix_View.BattleWaitMediator).GetField("m_lStartStamp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // No timeout entry is in the local JSON store before the stamp is moved.
            Assert.DoesNotContain("Timeout", HotFix_Common.JsonLocalManage.Instance.GetJsonToString());
            // A minute of waiting, as the window counts it.
            start.SetValue(wait, (long)start.GetValue(wait) - 61);
            Assert.True(game.RunUntil(() => game.Show().Contains("BattleWaitScene/Canvas/frmWindow/lblTimeM \"1\"")), game.Show());
            Assert.Contains("Battle Matching Timeout, Exceeding 60 seconds", HotFix_Common.JsonLocalManage.Instance.GetJsonToString());
        }

        [Fact]
        public void AQuickMatchWhoseLobbyLinkFailedLinksAgainOnTheNextTry()
        {
            using var game = ToMultiplayer(9);
            game.Server.MatchDelay = TimeSpan.FromSeconds(30);
            var lobby = Environment.GetEnvironmentVariable("GAME_LOBBY_ADDRESS");
            // Points the lobby at a port from FreePort, so the first link attempt fails and sets
            // TCPClientUtils.ErrorMessage.
            Environment.SetEnvironmentVariable("GAME_LOBBY_ADDRESS", "127.0.0.1:" + GameServer.Server.FreePort());
            game.Click("MultiplayerScene/Canvas/btnFast");
            game.Click("MultiplayerScene/Canvas/SelectTroop/group/Toggle1");
            game.Click("MultiplayerScene/Canvas/SelectTroop/btn_ok");
            Assert.True(game.RunUntil(() => TCPClientUtils.ErrorMessage != ""), game.Show());

            // The real address is back before the second try, which must link anew and reach the
            // wait scene.
            Environment.SetEnvironmentVariable("GAME_LOBBY_ADDRESS", lobby);
            game.Click("MultiplayerScene/Canvas/btnFast");
            game.Click("MultiplayerScene/Canvas/SelectTroop/group/Toggle1");
            game.Click("MultiplayerScene/Canvas/SelectTroop/btn_ok");
            Assert.True(game.RunUntil(() => game.Loaded("BattleWaitScene")), game.Show());
        }

        /// <summary>Mira's invitation to her room, through the heartbeat, shown once and then gone from the answer.</summary>
        static void Invited(Game game, int room, int roomType)
        {
            // The invitation rides in the heartbeat answer with the room, its type and the
            // inviter's app and resource versions.
            game.Answer("heartbeat.read", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"invites\":{\"char_name\":\"Mira\",\"arena_ladder\":2,\"arena_stars\":1,\"roomId\":" + room
                + ",\"roomType\":" + roomType + ",\"app_version\":\"1.0\",\"res_version\":\"1\"},\"mails\":false,\"friends\":false}}");
            // Waits with a longer limit of 15 for a heartbeat to bring the invitation.
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"A friend invites you to a battle. Join?\""), 15), game.Show());
            // Afterwards the heartbeat answers with no invites, so the alert is not raised again.
            game.Answer("heartbeat.read", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"invites\":false,\"mails\":false,\"friends\":false}}");
        }

        [Fact]
        public void AnInvitationToAFullRoomOrToARoomOfAnotherVersionIsRefusedByTheLobbyAndLeadsBackToTheMainScreen()
        {
            using var game = new Game();
            using var mira = new Other(game);
            using var guest = new Other(game);
            using var old = new Other(game);
            // The creator's 1v1 room with a joined guest is the full room; the 3v3 room created at
            // app version 90 is the other-version room.
            mira.Send(RoomCommand.Create, 0);
            var full = mira.Read().RoomId;
            guest.Send(RoomCommand.Join, full);
            old.Send(RoomCommand.Create, 0, RoomType.RoomType_3V3, 90);
            var other = old.Read().RoomId;
            game.ToMain();
            // Each case accepts the invitation, sees the lobby's refusal, confirms it and must end
            // on the main screen with no room loaded.
            foreach (var (room, type, refusal) in new[] { (full, 5, "The room is full."), (other, 4, "Your friend plays another version of the game, so you cannot join the battle.") })
            {
                Invited(game, room, type);
                game.Click("AlertScene/Canvas/window/btnOk");
                Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"" + refusal + "\"")), game.Show());
                game.Click("AlertScene/Canvas/window/btnOk");
                Assert.True(game.RunUntil(() => game.Loaded("mainScene") && !game.Loaded("RoomScene")), game.Show());
            }
        }

        [Fact]
        public void TheChaosPanelMovesItsMarkToTheChosenModeAndCloses()
        {
            using var game = new Game();
            game.ToMain();
            // Loads the chaos scene directly and additively over the main scene.
            UnityEngine.SceneManagement.SceneManager.LoadScene("ChaosScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Assert.True(game.RunUntil(() => game.Loaded("ChaosScene")));
            var mark = Player.Get("ChaosScene/Canvas/imgSelect").transform;
            // Moving button 3 to x 30 gives the mark a known position to move to.
            Player.Get("ChaosScene/Canvas/btn3").transform.position = new UnityEngine.Vector3(30, 0, 0);
            game.Click("ChaosScene/Canvas/btn3");
            Assert.Equal(30, mark.position.x);
            game.Click("ChaosScene/Canvas/topPlane/btnClose");
            Assert.True(game.RunUntil(() => !game.Loaded("ChaosScene")));
        }
    }
}
