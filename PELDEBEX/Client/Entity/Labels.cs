/*
 * Provides the label lists and default label for email, phone and address entries. The static
 * fields start as English text. The static constructor replaces them with strings from
 * LanguageService when that service is enabled, before any member of the class is first used. Each
 * Get...Labels call builds a new list, so a caller can change the list it gets without affecting
 * other callers.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    public class Labels
    {
        #region Member Variables

        public static readonly string Home = "Home";
        public static readonly string Work = "Work";
        public static readonly string Other = "Other";

        public static readonly string Main = "Main";
        public static readonly string Mobile = "Mobile";
        public static readonly string Pager = "Pager";

        public static readonly string HomeFax = "Home Fax";
        public static readonly string WorkFax = "Work Fax";
        public static readonly string OtherFax = "Other Fax";

        #endregion

        static Labels()
        {
            // When the language service is off, the English values from the field initializers
            // stay in place.
            if (Language.LanguageService.Enabled == false) return;

            // Each key follows the pattern "Entity.EntityDetail.Labels." plus the field name;
            // whatever GetString returns is stored unchanged.
            Home = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Home");
            Work = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Work");
            Other = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Other");
            Main = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Main");
            Mobile = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Mobile");
            Pager = Language.LanguageService.GetString("Entity.EntityDetail.Labels.Pager");
            HomeFax = Language.LanguageService.GetString("Entity.EntityDetail.Labels.HomeFax");
            WorkFax = Language.LanguageService.GetString("Entity.EntityDetail.Labels.WorkFax");
            OtherFax = Language.LanguageService.GetString("Entity.EntityDetail.Labels.OtherFax");
        }

        #region Email

        /// <summary>
        /// The list order is Home, Work, Other, and that is the order the labels appear in.
        /// </summary>
        public static List<string> GetEmailLabels()
        {
            List<string> ret = new List<string>();
            ret.Add(Home);
            ret.Add(Work);
            ret.Add(Other);

            return ret;
        }

        /// <summary>
        /// Work is the default, and it is also an entry in the email list.
        /// </summary>
        public static string GetEmailDefaultLabel()
        {
            return Work;
        }

        #endregion

        #region Phone

        /// <summary>
        /// This list has nine entries: Home and Work first, Other last.
        /// </summary>
        public static List<string> GetPhoneLabels()
        {
            List<string> ret = new List<string>();
            ret.Add(Home);
            ret.Add(Work);
            ret.Add("Mobile");
            ret.Add("Main");
            ret.Add("Home Fax");
            ret.Add("Work Fax");
            ret.Add("Other Fax");
            ret.Add("Pager");
            ret.Add(Other);

            return ret;
        }

        /// <summary>
        /// The phone default is Work, which appears second in the phone list.
        /// </summary>
        public static string GetPhoneDefaultLabel()
        {
            return Work;
        }

        #endregion

        #region Address

        public static List<string> GetAddressLabels()
        {
            List<string> ret = new List<string>();
            ret.Add(Home);
            ret.Add(Work);
            ret.Add(Other);

            return ret;
        }

        /// <summary>
        /// The address default is Work, the same value used as the email and phone default.
        /// </summary>
        public static string GetAddressDefaultLabel()
        {
            return Work;
        }

        #endregion
    }
}
