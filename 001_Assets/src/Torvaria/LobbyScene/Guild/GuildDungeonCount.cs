/*
 * Whenever this object is enabled, it sends a cheat request that adds count to the player's guild
 * dungeon entry for dungeonNum at an offset stage, and checks the response only for errors.
 */
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Torvaria
{
    public class GuildDungeonCount : MonoBehaviour
    {
        public int dungeonNum;
        public int stageNum;
        public int count;

        private void OnRequestAddItem()
        {
            // The stage sent is stageNum plus Stage.guildDungeonIndex, so stageNum is relative to
            // that base.
            NetworkProcessor.Inst.Request(new Net.Request.Cheat.AddGuildDungeonCount(References._GamerData.myGuild.mNum, dungeonNum, stageNum + Stage.guildDungeonIndex, count), OnResponseAddItem);
        }

        private void OnResponseAddItem(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
        }
        
        void OnEnable()
        {
            OnRequestAddItem();
        }
    }
}
