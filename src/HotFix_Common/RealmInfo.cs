/*
 * Keeps the list of servers the player can pick, each with an id, IP, name, description and
 * status. Entries are added one by one and looked up by id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HotFix_Common
{
    public class RealmDetail
    {
        public int Id { set; get; }
        //区服
        public string Name { set; get; }
        //IP
        public string Ip { set; get; }
        //描述信息
        public string Desc { set; get; }
        //状态
        public string Status { set; get; }

        public RealmDetail() { }

        public RealmDetail(int id, string ip,string name)
        {
            Id = id;
            Ip = ip;
            Name = name;
        }
    }
    public class RealmInfo
    {
        /// <summary>
        /// AddRealm does not check for duplicates, so two entries can share an Id. GetRealmById
        /// then returns the first one.
        /// </summary>
        public List<RealmDetail> list { get; set; }

        public RealmInfo()
        {
            list = new List<RealmDetail>();
        }

        public void AddRealm(RealmDetail r)
        {
            list.Add(r);
        }

        public RealmDetail GetRealmById(int id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Id == id)
                {
                    return list[i];
                }
            }
            // Returns null when no server has the requested id.
            return null;
        }
    }
}
