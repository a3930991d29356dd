/*
 * Fetches a QQ group link from the configured HTTP API and turns loosely typed JSON dictionaries
 * into typed records. GetQqGroupLinkAsync requests the "qq_group" path under ApiBaseUrl and
 * returns the "qq_group_link" entry as text, or null when it is absent. SubjectInfo.FromDictionary
 * copies fixed "down_"-prefixed keys through two helpers that fall back to 0 or an empty string,
 * so missing keys never throw.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace dranonix
{
    public static class ApiService
    {
        /// <summary>
        /// One client is shared by every request this class makes.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static async Task<string> GetQqGroupLinkAsync()
        {
            // The path is joined by plain concatenation, so ApiBaseUrl needs a trailing slash; a
            // non-success status makes GetStringAsync throw, and that exception reaches the
            // caller.
            string json = await client.GetStringAsync(Properties.Settings.Default.ApiBaseUrl + "qq_group");
            Dictionary<string, object> dict = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
            object link;
            // The null check covers a body that is JSON null; a non-string value such as a number
            // is still returned as its text.
            if (dict != null && dict.TryGetValue("qq_group_link", out link) && link != null)
                return link.ToString();
            return null;
        }
    }

    public class SubjectInfo
    {
        public int OpCount { get; set; }
        public int SelectCount { get; set; }
        public string Url { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Level { get; set; }
        public string IsVideo { get; set; }
        public string IsText { get; set; }
        public string IsMn { get; set; }
        public string Pf { get; set; }
        public string IsMobile { get; set; }
        public string EndTime { get; set; }

        public static SubjectInfo FromDictionary(Dictionary<string, object> dict)
        {
            return new SubjectInfo
            {
                OpCount = ToInt(dict, "down_op_count"),
                SelectCount = ToInt(dict, "down_select_count"),
                Url = ToString(dict, "down_url"),
                Code = ToString(dict, "down_code"),
                Name = ToString(dict, "down_name"),
                Level = ToString(dict, "down_level"),
                IsVideo = ToString(dict, "down_is_video"),
                IsText = ToString(dict, "down_is_text"),
                IsMn = ToString(dict, "down_is_mn"),
                Pf = ToString(dict, "down_pf"),
                IsMobile = ToString(dict, "down_is_mobile"),
                EndTime = ToString(dict, "down_end_time"),
            };
        }

        /// <summary>
        /// Numbers and numeric strings both parse after ToString: 12 or "12" give 12, while "1.5",
        /// "abc", null or a missing key give 0.
        /// </summary>
        private static int ToInt(Dictionary<string, object> dict, string key)
        {
            object val;
            if (dict.TryGetValue(key, out val) && val != null)
            {
                int result;
                if (int.TryParse(val.ToString(), out result))
                    return result;
            }
            return 0;
        }

        /// <summary>
        /// Returns empty rather than null, so every string property set by FromDictionary is
        /// non-null.
        /// </summary>
        private static string ToString(Dictionary<string, object> dict, string key)
        {
            object val;
            if (dict.TryGetValue(key, out val) && val != null)
                return val.ToString();
            return string.Empty;
        }
    }
}
