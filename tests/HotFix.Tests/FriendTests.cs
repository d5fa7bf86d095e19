/*
 * Tests the friend window's three tabs (the friend list, the requests and the search) and the
 * private chat, then FriendProxy's paging through a listening mediator. OpenFriends opens the
 * window from the main screen and waits for whichever row a test names, since the window can open
 * on either of the first two tabs. Some tests change canned replies with game.Answer before the
 * request goes out. Others act between a request and its answer: double taps, a server hook that
 * holds one command, and clicks on rows that a pending search will replace. The tests check the
 * requests sent, the rows built and FriendProxy's info.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    public class FriendTests
    {
        const string Window = "FriendScene/Canvas/frmWindow/";
        const string Friends = Window + "listPanel/friendPnl/itemList/Viewport/Content/";
        /// <summary>
        /// These prefixes point into the first cloned row's ActionPnl, so they match only while one
        /// request row or one search result is shown at a time.
        /// </summary>
        const string Applies = Window + "listPanel/applyPnl/itemList/Viewport/Content/friend_apply_item(Clone)/ActionPnl/";
        const string Found = Window + "listPanel/addPnl/itemList/Viewport/Content/friend_add_item(Clone)/ActionPnl/";

        /// <summary>From the main screen's friends button to the window, with its first tab's rows built.</summary>
        static void OpenFriends(Game game, string row)
        {
            game.ToMain();
            game.Click("mainScene/Canvas/InfoPlane/TopRightPanel/btnFriend");
            // The window's first tab is the friend list, or the request list when the friend list
            // reply reports a pending request.
            Assert.True(game.RunUntil(() => game.Show().Contains(row)), game.Show());
        }

        [Fact]
        public void TheListShowsFriendsAndDeletingOneAsksFirst()
        {
            using var game = new Game();
            OpenFriends(game, Friends + "5003/ActionPnl/btnChat");
            Assert.Contains(Friends + "5003/ActionPnl/lblName \"Mira\"", game.Show());
            Assert.Contains(Friends + "5003/ActionPnl/starPnl/lblStar \"1\"", game.Show());
            game.Click(Friends + "5003/ActionPnl/btnDelete");
            // The delete button only raises a confirmation, and nothing is sent until OK is
            // clicked.
            Assert.True(game.RunUntil(() => game.Show().Contains("AlertScene/Canvas/window/lblText \"Remove this friend?\"")), game.Show());
            Assert.Empty(game.Sent("friend.delete"));
            game.Click("AlertScene/Canvas/window/btnOk");
            Assert.True(game.RunUntil(() => !game.Show().Contains(Friends + "5003")), game.Show());
            Assert.Equal(5003, (int)Assert.Single(game.Sent("friend.delete"))["d_guid"]);
            // The fixture list holds only friend 5003, so the proxy's list is empty after the
            // delete.
            Assert.Empty(((FriendProxy)Facade.Instance.RetrieveProxy(FriendProxy.NAME)).info.friend_list);
        }

        [Fact]
        public void AnAcceptedRequestBecomesAFriendAndASearchedPlayerGetsAnApply()
        {
            using var game = new Game();
            OpenFriends(game, Friends + "5003/ActionPnl/btnChat");
            game.Click(Window + "tabs/GameObject/btnType2");
            Assert.True(game.RunUntil(() => game.Show().Contains(Applies + "lblName \"Toma\"")), game.Show());
            game.Click(Applies + "btnAgree");
            // imgTips shows once the request list is empty. Accepting sends result 1 for request
            // id 1.
            Assert.True(game.RunUntil(() => game.Show().Contains(Window + "listPanel/applyPnl/imgTips")), game.Show());
            var solve = Assert.Single(game.Sent("friend.solveApply"));
            Assert.Equal((1, 1), ((int)solve["result"], (int)solve["id"]));

            game.Click(Window + "tabs/GameObject/btnType3");
            Assert.True(game.RunUntil(() => game.Show().Contains(Found + "btnApply")), game.Show());
            game.Type(Window + "listPanel/addPnl/lblInput", "Lark");
            game.Click(Window + "listPanel/addPnl/btnSearch");
            // Opening the search tab already sends a search with an empty condition, so the typed
            // one is the second; the Select below checks both in order.
            Assert.True(game.RunUntil(() => game.Sent("friend.search").Count == 2 && game.Show().Contains(Found + "lblName \"Lark\"")), game.Show());
            Assert.Equal(new[] { "", "Lark" }, game.Sent("friend.search").Select(s => (string)s["condition"]));
            game.Click(Found + "btnApply");
            // Once the request is sent, the apply button is taken off that result row.
            Assert.True(game.RunUntil(() => !game.Show().Contains(Found + "btnApply")), game.Show());
            Assert.Equal(5005, (int)Assert.Single(game.Sent("friend.sendApply"))["d_guid"]);

            game.Click(Window + "tabs/GameObject/btnType1");
            // The accepted request's player, 5004, is listed as a friend after returning to the
            // first tab.
            Assert.True(game.RunUntil(() => game.Show().Contains(Friends + "5004/ActionPnl/lblName \"Toma\"")), game.Show());
        }

        [Fact]
        public void TheChatReadsTheTalkWithTheFriendAndSendsWhatIsTyped()
        {
            using var game = new Game();
            OpenFriends(game, Friends + "5003/ActionPnl/btnChat");
            game.Click(Friends + "5003/ActionPnl/btnChat");
            const string Chat = "PrivateChatScene/Canvas/frmWindow/";
            Assert.True(game.RunUntil(() => game.Show().Contains(Chat + "itemList/Viewport/Content/chat_item(Clone)/lblContent \"Sure, after this quest.\"")), game.Show());
            Assert.Contains(Chat + "lblName \"Mira\"", game.Show());
            Assert.Contains(Chat + "itemList/Viewport/Content/chat_item(Clone)/lblContent \"Hi Hero, up for a match?\"", game.Show());
            Assert.Equal(5003, (int)Assert.Single(game.Sent("chatroom.readPrivate"))["d_guid"]);

            // A send with an empty input sends nothing: only one chatroom.writePrivate request is
            // found below.
            game.Click(Chat + "btnSend");
            // The chat is read again after a send, so the next readPrivate reply is given the new
            // line before the text is typed.
            game.Answer("chatroom.readPrivate", game.Read("chatroom.readPrivate").Replace("]}}", ",{\"guid\":5001,\"name\":\"Hero\",\"head\":1,\"frame\":1,\"content\":\"See you there\"}]}}"));
            game.Type(Chat + "lblInput", "See you there");
            game.Click(Chat + "btnSend");
            Assert.True(game.RunUntil(() => game.Show().Contains("lblContent \"See you there\"")), game.Show());
            var write = Assert.Single(game.Sent("chatroom.writePrivate"));
            Assert.Equal((5003, "See you there"), ((int)write["d_guid"], (string)write["content"]));
            // Two reads: one when the chat opened and one after the write. The input box is then
            // cleared.
            Assert.Equal(2, game.Sent("chatroom.readPrivate").Count);
            Assert.Equal("", Player.Find(Chat + "lblInput").GetComponent<UnityEngine.UI.InputField>().text);
        }

        [Fact]
        public void PendingRequestsOpenFirstAndARefusalAddsNoFriend()
        {
            using var game = new Game();
            // With "apply":1 in the friend list reply, the window opens on the request tab, so
            // OpenFriends waits for its refuse button.
            game.Answer("friend.getList", game.Read("friend.getList").Replace("\"apply\":0", "\"apply\":1"));
            game.Answer("friend.solveApply", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"id\":1}}");
            OpenFriends(game, Applies + "btnReFuse");
            Assert.Equal("", XMLManage.Instance.getVal("TIPS_FRIEND"));
            game.Click(Applies + "btnReFuse");
            Assert.True(game.RunUntil(() => game.Show().Contains(Window + "listPanel/applyPnl/imgTips")), game.Show());
            // A refusal sends result 0, removes the request and adds no friend, leaving only 5003.
            Assert.Equal(0, (int)Assert.Single(game.Sent("friend.solveApply"))["result"]);
            var info = ((FriendProxy)Facade.Instance.RetrieveProxy(FriendProxy.NAME)).info;
            Assert.Empty(info.apply_list);
            Assert.Equal(new[] { 5003 }, info.friend_list.Select(f => f.player.GUID));
        }

        [Fact]
        public void TwoRefusalsAnsweredTogetherListTheRemainingRequestOnce()
        {
            using var game = new Game();
            // A second request, id 2, is appended to the request list, and solveApply always
            // answers with id 2.
            game.Answer("friend.getApply", game.Read("friend.getApply").Replace("]}}", ",{\"id\":2,\"d_playerguid\":5006,\"char_name\":\"Bea\",\"level\":2,\"arena_stars\":0,\"arena_ladder\":1,\"frame\":1,\"head\":3,\"ranking\":0,\"idx\":1,\"bVip\":0,\"stamp\":1760003600}" + "]}}"));
            game.Answer("friend.solveApply", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"id\":2}}");
            OpenFriends(game, Friends + "5003/ActionPnl/btnChat");
            game.Click(Window + "tabs/GameObject/btnType2");
            Assert.True(game.RunUntil(() => game.Show().Contains(Applies + "lblName \"Bea\"")), game.Show());
            // A double tap on Bea's refusal; both answers are in before the next frame.
            game.Click(Applies + "btnReFuse");
            game.Click(Applies + "btnReFuse");
            // Both requests are sent at once, before any frame runs.
            Assert.Equal(2, game.Sent("friend.solveApply").Count);
            Assert.True(game.RunUntil(() => !game.Show().Contains("\"Bea\"") && game.Show().Contains(Applies + "lblName \"Toma\"")), game.Show());
            game.RunUntil(() => false, 0.3f);
            // After both answers are handled, the remaining request row is present exactly once.
            Assert.Single(game.Show().Split('\n'), l => l == Applies + "lblName \"Toma\"");
        }

        [Fact]
        public void LeavingTheRequestsTabBeforeItsListArrivesLeavesTheFriendListWhole()
        {
            using var game = new Game();
            // A second friend, 5006, is appended to the friend list reply.
            game.Answer("friend.getList", game.Read("friend.getList").Replace("]}}", ",{\"d_playerguid\":5006,\"char_name\":\"Bea\",\"level\":2,\"arena_stars\":0,\"arena_ladder\":1,\"frame\":1,\"head\":3,\"heart\":0,\"ranking\":0,\"idx\":2,\"bVip\":0,\"gift\":0,\"stamp\":0,\"chat_idx\":0}" + "]}}"));
            OpenFriends(game, Friends + "5006/ActionPnl/btnChat");
            // The server holds the request list until the friend rows are being built again.
            using var held = new ManualResetEventSlim();
            // The hook runs for each request the test server takes; getApply blocks until the
            // event is set, for at most 5 s.
            game.Server.OnRequest = (command, request) =>
            {
                if (command == "friend.getApply") held.Wait(5000);
            };
            game.Click(Window + "tabs/GameObject/btnType2");
            // The friend tab is chosen back while the request list is still held, so its answer
            // arrives after the friend rows have been built again.
            game.Click(Window + "tabs/GameObject/btnType1");
            Assert.True(game.RunUntil(() => game.Show().Contains(Friends + "5003/ActionPnl/lblName \"Mira\"")), game.Show());
            held.Set();
            Assert.Single(game.Sent("friend.getApply"));
            // The late request reply leaves the friend rows whole, and 5006 is still listed.
            Assert.True(game.RunUntil(() => game.Show().Contains(Friends + "5006/ActionPnl/lblName \"Bea\"")), game.Show());
        }

        [Fact]
        public void AnInviteAnsweredAfterANewSearchIsShownOnTheNewRows()
        {
            using var game = new Game();
            OpenFriends(game, Friends + "5003/ActionPnl/btnChat");
            game.Click(Window + "tabs/GameObject/btnType3");
            Assert.True(game.RunUntil(() => game.Show().Contains(Found + "btnApply")), game.Show());
            // Lark is invited from the old rows while a new search is on its way; the search is
            // answered first, the invite before the new rows are built.
            game.Click(Window + "listPanel/addPnl/btnSearch");
            Assert.Equal(2, game.Sent("friend.search").Count);
            game.Click(Found + "btnApply");
            Assert.Single(game.Sent("friend.sendApply"));
            // The new rows show that the invited player's request went out, and no exception is
            // logged.
            Assert.True(game.RunUntil(() => game.Show().Contains(Found + "lblName \"Lark\"") && !game.Show().Contains(Found + "btnApply")), game.Show());
            Assert.DoesNotContain(game.Log, l => l.StartsWith("Exception"));
        }

        /// <summary>Keeps the body of each notification of one name.</summary>
        class Listener : Mediator
        {
            readonly string note;
            public readonly List<object> Bodies = new List<object>();

            public Listener(string note) : base("Listener " + note)
            {
                this.note = note;
            }

            public override IList<string> ListNotificationInterests() => new List<string> { note };

            public override void HandleNotification(INotification notification) => Bodies.Add(notification.Body);
        }

        [Fact]
        public void APageOfFriendsGoesOutWithTheNotificationAndKeepsTheLastPageCount()
        {
            using var game = new Game();
            game.ToMain();
            var proxy = (FriendProxy)Facade.Instance.RetrieveProxy(FriendProxy.NAME);
            var listener = new Listener(FriendProxy.FRIEND_GET_BY_PAGE_SUCCESS);
            Facade.Instance.RegisterMediator(listener);
            // The page reply's page_max is patched from 1 to 3.
            game.Answer("friend.getListByPage", game.Read("friend.getListByPage").Replace("\"page_max\":1", "\"page_max\":3"));
            proxy.getFriendByPage(2);
            Assert.True(game.RunUntil(() => listener.Bodies.Count == 1));
            Assert.Equal(2, (int)Assert.Single(game.Sent("friend.getListByPage"))["page"]);
            Assert.Equal("Mira", Assert.Single((List<FriendDetail>)listener.Bodies[0]).player.Name);
            // The proxy keeps the page_max of the last reply that had one.
            Assert.Equal(3, proxy.info.page_max);
            // This reply has an empty list and no page_max.
            game.Answer("friend.getListByPage", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"list\":[]}}");
            proxy.getFriendByPage(3);
            Assert.True(game.RunUntil(() => listener.Bodies.Count == 2));
            // The notification still goes out, with an empty list as its body, and page_max stays
            // 3.
            Assert.Empty((List<FriendDetail>)listener.Bodies[1]);
            Assert.Equal(3, proxy.info.page_max);
        }
    }
}
