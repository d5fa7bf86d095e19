/*
 * Holds the player's adventure-map state and turns server replies into the objects used to start
 * and track map battles. init and GetInfo fetch the same summary and rebuild Info from it; init
 * also loads the card help JSON and only then reports success. GetMapInfo's reply becomes a
 * MapInfo holding a GameInitPacket with one PlayerPacket per listed player, plus timed respawn and
 * card schedules for some catalogs. LogSave, GetRanking and buyTL write their results into Info,
 * so one of the summary calls must have filled it first. LogSave also applies special loot to the
 * role at most once per map key.
 */
using AMF;
using Google.Protobuf;
using LockStep;
using Newtonsoft.Json.Linq;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_Common
{
	public class AdventureMapProxy : Proxy
	{
		/// <summary>
		/// The proxy registers under the same string as NAME. MapRewardList is created here because
		/// logSaveCallBack reads it on every reply.
		/// </summary>
		public AdventureMapProxy() : base("AdventureMapProxy")
		{
			this.MapRewardList = new List<string>();
		}

		public void init()
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.getInfo", param, this.InitCallBack, "", true, false, null);
		}

		private void InitCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			AMFObject info = result["info"] as AMFObject;
			// Every field is parsed from the nested info object, and int.Parse throws if a value
			// is not numeric. The full reply is passed to the constructor as well.
			this.Info = new AdventureMapInfo(int.Parse(info["hp"].ToString()), info["completed_idxs"].ToString(), int.Parse(info["troop_idx"].ToString()), int.Parse(info["max_level"].ToString()), int.Parse(info["win_all"].ToString()), int.Parse(info["type"].ToString()), result);
			// Success is announced only inside the load callback. Listeners therefore see
			// PROXY_INIT_SUCCESS only after both the server reply and the help file are ready,
			// with basicCardHelp already set.
			SimpleLoader.LoadTextAsync("Json/basic_adventure_card_help.json", delegate(string CardHelpJson)
			{
				this.basicCardHelp = JArray.Parse(CardHelpJson);
				base.SendNotification("PROXY_INIT_SUCCESS", "AdventureProxy_ init");
			});
		}

		public void GetInfo()
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.getInfo", param, this.getAdInfoCallBack, "", true, false, null);
		}

		private void getAdInfoCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			AMFObject info = result["info"] as AMFObject;
			// A new AdventureMapInfo replaces the old one, so anything set on the previous Info
			// object is discarded. Unlike init, this path does not reload the help file.
			this.Info = new AdventureMapInfo(int.Parse(info["hp"].ToString()), info["completed_idxs"].ToString(), int.Parse(info["troop_idx"].ToString()), int.Parse(info["max_level"].ToString()), int.Parse(info["win_all"].ToString()), int.Parse(info["type"].ToString()), result);
			base.SendNotification(AdventureMapProxy.GET_INFO_SUCCESS);
		}

		/// <summary>
		/// The optional Button is passed through as doCall's last argument, which the other calls
		/// leave null.
		/// </summary>
		public void GetMapInfo(int troopId, int id, string map_select_troop_idx = "", Button btn = null)
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			ao.Add("troop_id", troopId);
			ao.Add("id", id);
			ao.Add("map_select_troop_idx", map_select_troop_idx);
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.getMapInfo", param, this.getMapInfoCallBack, "", true, false, btn);
		}

		private void getMapInfoCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			MapInfo mapInfo = new MapInfo();
			mapInfo.Catalog = (MapCatalog)int.Parse(result["catalog"].ToString());
			mapInfo.MapId = int.Parse(result["map_id"].ToString());
			mapInfo.Ad_id = int.Parse(result["ad_id"].ToString());
			mapInfo.victory = new MapVictoryCondition(int.Parse(result["victory"].ToString()));
			mapInfo.IsAdventure = true;
			// Troop_idx is overwritten from the reply before the select cards are stored, because
			// their key below is derived from it. A troop_id of 2 gives the key 3002.
			this.Info.Troop_idx = int.Parse(result["troop_id"].ToString());
			GameInitPacket gameInitPacket = new GameInitPacket();
			gameInitPacket.GameType = RoomType.Campaign;
			gameInitPacket.Map = int.Parse(result["map"].ToString());
			gameInitPacket.Treasure = 0;
			mapInfo.MapSkin = gameInitPacket.Map;
			// The seed is the number of whole milliseconds since the Unix epoch in UTC; 2.5
			// seconds past the epoch gives 2500.
			gameInitPacket.Randomseed = (long)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
			if (result.ContainsKey("select_cards"))
			{
				MapSelectCardsUtils.Instance.SetData(mapInfo.MapId, this.Info.Troop_idx + 3000, result["select_cards"] as object[]);
			}
			IEnumerable entries = result["players"] as IEnumerable;
			if (entries != null)
			{
				foreach (object playerEntry in entries)
				{
					AMFObject player = (AMFObject)playerEntry;
					PlayerPacket playerPacket = new PlayerPacket();
					playerPacket.PlayerId = int.Parse(player["playerId"].ToString());
					playerPacket.NickName = ByteString.CopyFromUtf8(player["nickName"].ToString());
					playerPacket.Avatar = ByteString.CopyFromUtf8(player["avatar"].ToString());
					playerPacket.Frame = int.Parse(player["frame"].ToString());
					playerPacket.Race = int.Parse(player["race"].ToString());
					playerPacket.Team = int.Parse(player["team"].ToString());
					playerPacket.Base = int.Parse(player["base"].ToString());
					// Default ladder value, replaced below when the player entry has arenaLadder.
					playerPacket.ArenaLadder = 13;
					RoleProxy roleProxy = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");
					// The month-card flag comes from the local role, not from the player entry, so
					// every player in the packet gets the same value. It is 1 when Month_stamp()
					// is above zero and 0 otherwise.
					playerPacket.MonthCard = ((roleProxy.Data.Month_stamp() > 0L) ? 1 : 0);
					if (player.ContainsKey("arenaLadder"))
					{
						playerPacket.ArenaLadder = int.Parse(player["arenaLadder"].ToString());
					}
					if (player.ContainsKey("arenaStars"))
					{
						playerPacket.ArenaStars = int.Parse(player["arenaStars"].ToString());
					}
					if (player.ContainsKey("aiOpen"))
					{
						playerPacket.AiOpen = int.Parse(player["aiOpen"].ToString());
					}
					if (player.ContainsKey("unit_effects"))
					{
						playerPacket.UnitEffects = ByteString.CopyFromUtf8(player["unit_effects"].ToString());
					}
					if (player.ContainsKey("energyRecovery"))
					{
						playerPacket.EnergyFreq = int.Parse(player["energyRecovery"].ToString());
					}
					if (player.ContainsKey("cardAddFreq"))
					{
						playerPacket.CardAddFreq = int.Parse(player["cardAddFreq"].ToString());
					}
					if (player.ContainsKey("aiTime"))
					{
						playerPacket.AiTime = int.Parse(player["aiTime"].ToString());
					}
					if (player.ContainsKey("adventure"))
					{
						playerPacket.Adventure = int.Parse(player["adventure"].ToString());
					}
					if (player.ContainsKey("arenaLevel"))
					{
						playerPacket.ArenaLevel = int.Parse(player["arenaLevel"].ToString());
					}
					if (player.ContainsKey("boss_id"))
					{
						playerPacket.BossUnitId = int.Parse(player["boss_id"].ToString());
					}
					RoleProxy roleProxy2 = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");
					// This step comes after the boss_id step, so on map 4 the local player's boss
					// unit is always 3001, whatever the reply says.
					if (mapInfo.MapId == 4 && playerPacket.PlayerId == roleProxy2.Data.info.GUID)
					{
						playerPacket.BossUnitId = 3001;
					}
					// boss_skin is copied only when the key exists and its value is not null,
					// since ToString on a null value would throw.
					if (player.ContainsKey("boss_skin") && player["boss_skin"] != null)
					{
						playerPacket.BossSkin = ByteString.CopyFromUtf8(player["boss_skin"].ToString());
					}
					if (player.ContainsKey("boss_level"))
					{
						playerPacket.RaceLevel = int.Parse(player["boss_level"].ToString());
					}
					// A missing boss_scale means a scale of 1.
					if (player.ContainsKey("boss_scale"))
					{
						playerPacket.BossScale = float.Parse(player["boss_scale"].ToString());
					}
					else
					{
						playerPacket.BossScale = 1f;
					}
					IEnumerable cards = player["cards"] as IEnumerable;
					if (cards != null)
					{
						foreach (object cardEntry in cards)
						{
							AMFObject card = (AMFObject)cardEntry;
							CardPacket cardPacket = new CardPacket();
							cardPacket.CardId = int.Parse(card["cardId"].ToString());
							cardPacket.Level = int.Parse(card["level"].ToString());
							playerPacket.Cards.Add(cardPacket);
						}
					}
					gameInitPacket.Players.Add(playerPacket);
				}
			}
			mapInfo.gameInitPacket = gameInitPacket;
			// Only Train and MOUNTAIN maps get respawn and card schedules. For other catalogs all
			// four lists stay unset.
			if (mapInfo.Catalog == MapCatalog.Train || mapInfo.Catalog == MapCatalog.MOUNTAIN)
			{
				// RespawnList1 is created even when respawnlist1 is not enumerable, which leaves
				// it empty. The other three lists are created only when their data is present.
				mapInfo.RespawnList1 = new List<MapRespawnList>();
				entries = (result["respawnlist1"] as IEnumerable);
				if (entries != null)
				{
					Fix64 totalTime1 = Fix64.Zero;
					foreach (object entry in entries)
					{
						AMFObject respawn = (AMFObject)entry;
						MapRespawnList mapRespawnList = new MapRespawnList();
						// time holds the running total of the increments, so entries with time 5,
						// 3 and 10 get times 5, 8 and 18. Each card field is a JSON array of
						// two-number arrays, read as pairs.
						mapRespawnList.incTime = (Fix64)((long)int.Parse(respawn["time"].ToString()));
						totalTime1 += mapRespawnList.incTime;
						mapRespawnList.time = totalTime1;
						JArray units = JArray.Parse(respawn["card"].ToString());
						for (int i = 0; i < units.Count; i++)
						{
							mapRespawnList.List.Add(new MapRespawnUnit(int.Parse(units[i][0].ToString()), int.Parse(units[i][1].ToString())));
						}
						mapInfo.RespawnList1.Add(mapRespawnList);
					}
				}
				// Uses the same cumulative-time parsing as above, with its own total starting
				// again from zero.
				entries = (result["respawnlist2"] as IEnumerable);
				if (entries != null)
				{
					mapInfo.RespawnList2 = new List<MapRespawnList>();
					Fix64 totalTime2 = Fix64.Zero;
					foreach (object entry in entries)
					{
						AMFObject respawn = (AMFObject)entry;
						MapRespawnList mapRespawnList2 = new MapRespawnList();
						mapRespawnList2.incTime = (Fix64)((long)int.Parse(respawn["time"].ToString()));
						totalTime2 += mapRespawnList2.incTime;
						mapRespawnList2.time = totalTime2;
						JArray units = JArray.Parse(respawn["card"].ToString());
						for (int j = 0; j < units.Count; j++)
						{
							mapRespawnList2.List.Add(new MapRespawnUnit(int.Parse(units[j][0].ToString()), int.Parse(units[j][1].ToString())));
						}
						mapInfo.RespawnList2.Add(mapRespawnList2);
					}
				}
				// The card schedules follow the same pattern, each with its own running total and
				// pairs read from the card JSON.
				entries = (result["cardList1"] as IEnumerable);
				if (entries != null)
				{
					mapInfo.CardList1 = new List<MapCardList>();
					Fix64 totalTime3 = Fix64.Zero;
					foreach (object entry in entries)
					{
						AMFObject cardGroup = (AMFObject)entry;
						MapCardList mapCardList = new MapCardList();
						mapCardList.incTime = (Fix64)((long)int.Parse(cardGroup["time"].ToString()));
						totalTime3 += mapCardList.incTime;
						mapCardList.time = totalTime3;
						JArray mapCards = JArray.Parse(cardGroup["card"].ToString());
						for (int k = 0; k < mapCards.Count; k++)
						{
							mapCardList.List.Add(new MapCard(int.Parse(mapCards[k][0].ToString()), int.Parse(mapCards[k][1].ToString())));
						}
						mapInfo.CardList1.Add(mapCardList);
					}
				}
				entries = (result["cardList2"] as IEnumerable);
				if (entries != null)
				{
					mapInfo.CardList2 = new List<MapCardList>();
					Fix64 totalTime4 = Fix64.Zero;
					foreach (object entry in entries)
					{
						AMFObject cardGroup = (AMFObject)entry;
						MapCardList mapCardList2 = new MapCardList();
						mapCardList2.incTime = (Fix64)((long)int.Parse(cardGroup["time"].ToString()));
						totalTime4 += mapCardList2.incTime;
						mapCardList2.time = totalTime4;
						JArray mapCards = JArray.Parse(cardGroup["card"].ToString());
						for (int l = 0; l < mapCards.Count; l++)
						{
							mapCardList2.List.Add(new MapCard(int.Parse(mapCards[l][0].ToString()), int.Parse(mapCards[l][1].ToString())));
						}
						mapInfo.CardList2.Add(mapCardList2);
					}
				}
			}
			UnityTools.Log(gameInitPacket.ToString());
			base.SendNotification(AdventureMapProxy.GET_MAP_INFO_SUCCESS, mapInfo);
		}

		/// <summary>
		/// The reply updates Info and may carry loot for logSaveCallBack to apply.
		/// </summary>
		public void LogSave(int ad_id, int win)
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			ao.Add("id", ad_id);
			ao.Add("win", win);
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.battle", param, this.logSaveCallBack, "", false, false, null);
		}

		private void logSaveCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			// Only fields present in the reply are updated; absent ones keep their old values in
			// Info.
			if (result.ContainsKey("hp"))
			{
				this.Info.Hp = int.Parse(result["hp"].ToString());
			}
			if (result.ContainsKey("completed_idxs"))
			{
				this.Info.Completed_idxs = result["completed_idxs"].ToString().ToCharArray();
			}
			if (result.ContainsKey("type"))
			{
				this.Info.ad_type = int.Parse(result["type"].ToString());
			}
			if (result.ContainsKey("sys_info"))
			{
				this.Info.SetAdSysList(result["sys_info"]);
			}
			if (result.ContainsKey("max_level"))
			{
				this.Info.Max_level = int.Parse(result["max_level"].ToString());
			}
			// The key uses ad_type after this reply may have changed it. For example, type 2 and
			// idx 7 give "2_7".
			string rewardKey = this.Info.ad_type.ToString() + "_" + result["idx"].ToString();
			// Whether the key was seen is recorded before it is added. A repeated key still shows
			// its loot but does not change the role's currency again.
			bool alreadyRewarded = this.MapRewardList.Contains(rewardKey);
			if (!alreadyRewarded)
			{
				this.MapRewardList.Add(rewardKey);
			}
			// Loot is handled only when both keys are present. The loots string is split on
			// commas, and each entry becomes one RewardItem.
			if (result.ContainsKey("err_special") && result.ContainsKey("loots"))
			{
				string[] loots = result["loots"].ToString().Split(new char[]
				{
					','
				});
				RoleProxy roleProxy = (RoleProxy)base.Facade.RetrieveProxy("RoleProxy");
				List<ItemShowDetail> showList = new List<ItemShowDetail>();
				// Showlist is cleared first and set to the new list only after the loop completes.
				GetItemManager.Instance.Showlist = null;
				for (int i = 0; i < loots.Length; i++)
				{
					RewardItem rewardItem = new RewardItem(loots[i]);
					bool isRoleProperty = rewardItem.type == RewardType.ROLE_PROPERTY;
					if (isRoleProperty)
					{
						// Only role-property rewards with id 1, 2 or 3 change gold, stone or money
						// and are shown. Any other reward is skipped here.
						switch (rewardItem.id)
						{
						case 1:
							if (!alreadyRewarded)
							{
								roleProxy.changeGold(rewardItem.Amount);
							}
							showList.Add(new ItemShowDetail(3, "-1", rewardItem.Amount, -1, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Gold"), "", "frame_2", 4));
							break;
						case 2:
							if (!alreadyRewarded)
							{
								roleProxy.changeStone(rewardItem.Amount);
							}
							showList.Add(new ItemShowDetail(3, "-2", rewardItem.Amount, -2, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Stone"), "", "frame_2", 4));
							break;
						case 3:
							if (!alreadyRewarded)
							{
								roleProxy.changeMoney(rewardItem.Amount);
							}
							showList.Add(new ItemShowDetail(3, "-3", rewardItem.Amount, -3, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money"), "", "frame_2", 4));
							break;
						}
					}
				}
				GetItemManager.Instance.Showlist = showList;
			}
			// Sent whether or not loot was handled, with the raw reply as the body.
			base.SendNotification("BattleMediator.LOG_SAVE_SUCCESS", data);
		}

		public void GetRanking()
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.getRanking", param, this.getAdRankingCallBack, "", true, false, null);
		}

		private void getAdRankingCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			// The ranking list is rebuilt from scratch on each reply. If list is not enumerable,
			// it stays empty.
			this.Info.rankingList = new List<RankingDetail>();
			IEnumerable entries = result["list"] as IEnumerable;
			if (entries != null)
			{
				foreach (object entry in entries)
				{
					AMFObject row = (AMFObject)entry;
					// heart is parsed as long, while the other numeric fields are parsed as int.
					RankingDetail detail = new RankingDetail(new PlayerDetail(int.Parse(row["d_playerguid"].ToString()), row["char_name"].ToString(), int.Parse(row["level"].ToString()), int.Parse(row["arena_stars"].ToString()), int.Parse(row["arena_ladder"].ToString()), int.Parse(row["frame"].ToString()), int.Parse(row["head"].ToString()), long.Parse(row["heart"].ToString()), int.Parse(row["ranking"].ToString()), int.Parse(row["idx"].ToString()), int.Parse(row["bVip"].ToString()), 0, 1), row["desc"].ToString());
					this.Info.rankingList.Add(detail);
				}
			}
			base.SendNotification(AdventureMapProxy.GET_RANKING_SUCCESS);
		}

		public void buyTL()
		{
			List<object> param = new List<object>();
			AMFObject ao = new AMFObject();
			param.Add(ao);
			RemoteClient.Instance.doCall("adventure_map.buyTL", param, this.buyTiLiCallBack, "", true, false, null);
		}

		private void buyTiLiCallBack(object data)
		{
			AMFObject result = (AMFObject)data;
			// Hp changes only if the reply carries it; the notification is sent either way.
			if (result.ContainsKey("hp"))
			{
				this.Info.Hp = int.Parse(result["hp"].ToString());
			}
			base.SendNotification(AdventureMapProxy.AD_BUY_TILI_SUCCESS);
		}

		public const string NAME = "AdventureMapProxy";

		public const string GET_MAP_INFO_SUCCESS = "GET_MAP_INFO_SUCCESS";

		public const string GET_INFO_SUCCESS = "GET_INFO_SUCCESS";

		public const string GET_RANKING_SUCCESS = "GET_RANKING_SUCCESS";

		public const string AD_BUY_TILI_SUCCESS = "AD_BUY_TILI_SUCCESS";

		public const string GET_SELECT_CARD_SUCCESS = "GET_SELECT_CARD_SUCCESS";

		/// <summary>
		/// Null until the first getInfo reply. The GetMapInfo, LogSave, GetRanking and buyTL
		/// callbacks write into it, so it must be set before their replies arrive.
		/// </summary>
		public AdventureMapInfo Info;

		public JArray basicSelectMapList;

		/// <summary>
		/// Set by init once the help JSON has loaded.
		/// </summary>
		public JArray basicCardHelp;

		public MapSelectTroopDetail mtd;

		/// <summary>
		/// Holds keys of the form type_idx whose loot has already been applied. They are kept only
		/// in memory for this proxy's lifetime.
		/// </summary>
		private List<string> MapRewardList;
	}
}
