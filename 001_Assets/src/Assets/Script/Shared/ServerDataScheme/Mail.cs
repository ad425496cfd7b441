/*
 * Server data shape for one mail: ids, title and body, a timestamp, five currency amounts, and
 * attached NItem entries keyed by string.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 우편</summary>
    public struct Mail
    {
        public string mail_id;

        public string sender_id;

        public string title;

        public string body;

        public int lastmodified;

        public int gold;

        public int jewel;

        public int ticket;

        public int l_coin;

        public int u_coin;

        public Dictionary<string, NItem> items;
    }
}
