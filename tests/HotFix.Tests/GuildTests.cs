/*
 * Drives GuildProxy straight from test code once the harness has reached the main screen. Each
 * test takes the proxy that loading put in the PureMVC facade and calls its request methods. It
 * then waits with RunUntil until the proxy's fields change as the canned answers come back, and
 * checks the requests the harness recorded through Sent. Answers arrive later, so every read of
 * changed state follows a RunUntil on that state. Within a test the order matters, because later
 * calls act on what earlier answers stored, such as the member list that getInfo fills.
 */
using HotFix_Common;
using PureMVC.Patterns;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>GuildProxy as the loading screen registers it; its calls other than guild.init have no screen, so they are made on it here.</summary>
    public class GuildTests
    {
        /// <summary>
        /// The cast relies on loading having registered the proxy, which is why the main screen is
        /// reached first.
        /// </summary>
        static GuildProxy ToMain(Game game)
        {
            game.ToMain();
            return (GuildProxy)Facade.Instance.RetrieveProxy(GuildProxy.NAME);
        }

        [Fact]
        public void TheLoadingScreenRegistersTheProxyWithTheGuildFromInit()
        {
            using var game = new Game();
            var guild = ToMain(game);
            // The guild from guild.init is already on the proxy before any call is made.
            // member_list stays null until getInfo is answered, and the waits below rely on that.
            Assert.Equal((1, "Dawn", 2, 1), (guild.info.my_guild.id, guild.info.my_guild.guild_name, guild.info.my_guild.level, guild.info.title));
            Assert.Null(guild.info.member_list);

            // The wait watches member_list only. The asserts after it read the notice, the
            // chairman, apply_list and guild_list, which the same answer fills.
            guild.getInfo();
            Assert.True(game.RunUntil(() => guild.info.member_list != null));
            Assert.Equal(new[] { "Hero", "Mira" }, guild.info.member_list.Select(m => m.player.Name));
            Assert.Equal(("We play every day.", "Hero"), (guild.info.my_guild.notice2, guild.info.my_guild.chairman_name));
            Assert.Equal("Toma", Assert.Single(guild.apply_list).player.Name);
            Assert.Equal("Ember", Assert.Single(guild.guild_list).guild_name);
        }

        [Fact]
        public void MembersAreAcceptedPromotedDemotedAndKicked()
        {
            using var game = new Game();
            var guild = ToMain(game);
            guild.getInfo();
            Assert.True(game.RunUntil(() => guild.info.member_list != null));
            // This is a local function rather than a stored value, so each wait reads the list
            // again and sees the member as the latest answer left it. It returns null once GUID
            // 5003 is gone.
            GuildMember Mira() => guild.info.member_list.FirstOrDefault(m => m.player.GUID == 5003);

            // Accepting the single applicant sends 1 and 1 as id and type. The list grows from two
            // members to three and apply_list empties.
            guild.apply_manage(1, 1);
            Assert.True(game.RunUntil(() => guild.info.member_list.Count == 3));
            Assert.Empty(guild.apply_list);
            var manage = Assert.Single(game.Sent("guild.apply_manage"));
            Assert.Equal((1, 1), ((int)manage["id"], (int)manage["type"]));

            // Promotion and demotion of the same member take title to 2 and back to 0, so each
            // call needs its own wait before the next.
            guild.titleUp(5003);
            Assert.True(game.RunUntil(() => Mira().title == 2));
            guild.titleDown(5003);
            Assert.True(game.RunUntil(() => Mira().title == 0));
            guild.kick(5003);
            Assert.True(game.RunUntil(() => Mira() == null));
            // Each of the three commands went out once, carrying the member's GUID as playerguid.
            foreach (var command in new[] { "guild.titleUp", "guild.titleDown", "guild.kick" })
            {
                Assert.Equal(5003, (int)Assert.Single(game.Sent(command))["playerguid"]);
            }
            // The player's own title, set to 1 by guild.init, is untouched by changes made to
            // another member.
            Assert.Equal(1, guild.info.title);
        }

        [Fact]
        public void EditsKeepWhatTheServerAnswers()
        {
            using var game = new Game();
            var guild = ToMain(game);
            guild.getInfo();
            Assert.True(game.RunUntil(() => guild.info.member_list != null));

            // The notices end up as the answer's text, not the text that was sent; the sent pair
            // is checked further down.
            guild.modify("Hello", "Join us");
            Assert.True(game.RunUntil(() => guild.info.my_guild.notice1 == "Welcome to Dawn!"));
            Assert.Equal("New members welcome.", guild.info.my_guild.notice2);
            // talent_up(2) goes out as idx 2 with type 1. The answer sets talent_times to 1 and
            // the talent and talent_exp fields as strings.
            guild.talent_up(2);
            Assert.True(game.RunUntil(() => guild.info.talent_times == 1));
            Assert.Equal(("1", "10"), (guild.info.my_guild.talent, guild.info.my_guild.talent_exp));
            guild.changeIcon(2);
            Assert.True(game.RunUntil(() => guild.info.my_guild.icon == 2));
            guild.changeName("Dawnfall");
            Assert.True(game.RunUntil(() => guild.info.my_guild.guild_name == "Dawnfall"));

            // The sent requests are checked only after all the waits, so every request has been
            // recorded; each edit sent exactly one.
            var modify = Assert.Single(game.Sent("guild.modify"));
            Assert.Equal(("Hello", "Join us"), ((string)modify["notice1"], (string)modify["notice2"]));
            var talent = Assert.Single(game.Sent("guild.talent_up"));
            Assert.Equal((2, 1), ((int)talent["idx"], (int)talent["type"]));
            Assert.Equal(2, (int)Assert.Single(game.Sent("guild.changeIcon"))["icon"]);
            Assert.Equal("Dawnfall", (string)Assert.Single(game.Sent("guild.changeName"))["name"]);
        }

        [Fact]
        public void WithoutAGuildTheListIsSearchedAndAGuildCreatedOrAppliedToAndLeft()
        {
            using var game = new Game();
            // An init answer whose info is null gives a player with no guild, so info is still
            // null after loading.
            game.Answer("guild.init", "{\"error\":{\"code\":0,\"msg\":\"\"},\"retval\":{\"info\":null}}");
            var guild = ToMain(game);
            Assert.Null(guild.info);
            // getList sends the typed text as guild_name, and the answer fills guild_list.
            guild.getList("Em");
            Assert.True(game.RunUntil(() => guild.guild_list != null));
            Assert.Equal("Ember", Assert.Single(guild.guild_list).guild_name);
            Assert.Equal("Em", (string)Assert.Single(game.Sent("guild.getList"))["guild_name"]);
            guild.getApply();
            Assert.True(game.RunUntil(() => guild.apply_list != null));
            Assert.Equal(5004, Assert.Single(guild.apply_list).player.GUID);

            // Both requests go out before a single wait, which passes only once each command has
            // been recorded exactly once.
            guild.createGuild("Dusk", 3);
            guild.apply(2);
            Assert.True(game.RunUntil(() => game.Sent("guild.create").Count == 1 && game.Sent("guild.apply").Count == 1));
            var create = game.Sent("guild.create")[0];
            Assert.Equal(("Dusk", 3), ((string)create["guild_name"], (int)create["icon"]));
            Assert.Equal(2, (int)game.Sent("guild.apply")[0]["id"]);

            // quit and dismiss each clear info, so getInfo is called again before dismiss to give
            // it a guild to act on.
            guild.getInfo();
            Assert.True(game.RunUntil(() => guild.info != null));
            guild.quit();
            Assert.True(game.RunUntil(() => guild.info == null));
            guild.getInfo();
            Assert.True(game.RunUntil(() => guild.info != null));
            guild.dismiss();
            Assert.True(game.RunUntil(() => guild.info == null));
            Assert.Single(game.Sent("guild.dismiss"));
        }
    }
}
