/*
 * Describes one achievement row read from a JSON object. Its description is looked up in the
 * achievement locale table by Id and Sort and then joined with the Progress text, which callers
 * assign separately.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace HotFix_Common
{
    public class ActivityAchievementDetail
    {
        public int Id { get; set; }
        public int Sort { get; set; }
        public int Number { get; set; }
        public string Req { get; set; }
        public int Show;
        public string GetDesc() 
        {
            return Desc;
        }
        public string Progress = "";
        /// <summary>
        /// For the ar-eg locale the progress text goes in front of the localized string, and for
        /// every other locale it goes after it. With Progress left empty, both orders give the
        /// plain string.
        /// </summary>
        public string Desc
        {
            get
            {
                if (LocaleManager.GetCurrentLocale() == "ar-eg")
                {
                    return Progress + LocaleManager.GetStringById(LocaleManager.ACHIEVEMENT, Id.ToString(), Sort.ToString());
                }
                else
                {
                    return LocaleManager.GetStringById(LocaleManager.ACHIEVEMENT, Id.ToString(), Sort.ToString()) + Progress;
                }
            }
        }
        public string Reward { get; set; }
        public ActivityAchievementDetail(JObject obj)
        {
            Id = obj.Value<int>("id");
            Sort = obj.Value<int>("sort");
            Reward = obj.Value<string>("reward");
            Req = obj.Value<string>("req");
        }
    }
}
