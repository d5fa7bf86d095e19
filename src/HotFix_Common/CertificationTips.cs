using System;
using PureMVC.Patterns;

namespace HotFix_Common
{
    /// <summary>The identity check's play-time tip, by the age that the account's ID card gives.</summary>
    public class CertificationTips
    {
        public static readonly CertificationTips Instance = new CertificationTips();

        /// <summary>Whole years since the birth date in the ID card (its digits 7 to 14, yyyyMMdd); 0 without a card.</summary>
        public int GetAge()
        {
            AccountProxy proxy = Facade.Instance.RetrieveProxy(AccountProxy.NAME) as AccountProxy;
            string idcard = proxy?.idcard;
            if (string.IsNullOrEmpty(idcard) || idcard.Length < 14 ||
                !DateTime.TryParseExact(idcard.Substring(6, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime birth))
            {
                return 0;
            }
            DateTime today = DateTime.Today;
            int age = today.Year - birth.Year;
            if (birth.Date > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }

        public string GetTips()
        {
            return LocaleManager.GetStringById(LocaleManager.SYSTEM, "Certification", GetAge() >= 18 ? "AdultTips" : "MinorTips");
        }
    }
}
