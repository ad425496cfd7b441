// Stand-in for the game's server: the request of the developers' network sample (Test.NetworkSample_Torvaria2_5) beyond its
// guest login: Hero.Information, the player's heroes (not the game's server code). The reply holds what the sample reads.
using System.Linq;
using System.Text.Json.Nodes;

namespace Torvaria.GameServer
{
    public static class SampleHandlers
    {
        public static void Register(Server s)
        {
            s.On("Hero/Information", HeroInformation);
        }

        /// "heros": each hero of the account (its Character row's character_type 0) by its number, with its table id.
        static JsonObject HeroInformation(Request r)
        {
            var heros = new JsonObject();
            foreach (var g in r.Account.Guardians.Values.OrderBy(x => x.No))
                if (Table.Int(r.Server.Tables["Character"].Row(g.No), "character_type") == 0)
                    heros[g.No.ToString()] = new JsonObject { ["table_id"] = g.No };
            return new JsonObject { ["heros"] = heros };
        }
    }
}
