/*
 * Serializable entry pairing a target group with an effect ID. SetEffectsForAlly resets the
 * recharging rate to 1.0, then applies every non-Enemy entry of the current scene: PC entries go
 * to the player agent, and Ally and All entries go to each party member. SetEffectsForEnemy
 * applies Enemy and All entries to one enemy. SceneInfo.Inst holds the current scene, and nothing
 * is applied while it is null.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{


    [System.Serializable]
    public class GlobalEffect
    {
        public enum Target 
        {
            Enemy, 
            Ally, 
            PC, 

            All, 
        }


        public Target target;
        public int effectID;

        public static void SetEffectsForAlly()
        {
            // The reset happens before the null checks, so the rate returns to 1.0 even without a
            // scene.
            References.Inst.rechargingRate = 1.0f; 
            if (SceneInfo.Inst == null) return; 
            if (SceneInfo.Inst.GlobalEffects == null) return;

            ArrayList party = Summoner.GetParty(); 
            foreach (GlobalEffect ge in SceneInfo.Inst.GlobalEffects)
            {
                if (ge.target == Target.Enemy) continue; 
                if (ge.target == Target.PC)
                {
                    ActionAgent pc = ActionAgent.Get(References.Inst.pc.PlayerGameObject); 
                    ActionAgent.SetAbilities(pc, ge.effectID);
                }
                else
                {
                    foreach (ActionAgent agent in party)
                    {
                        ActionAgent.SetAbilities(agent, ge.effectID);
                    }
                }
            }
        }

        public static void SetEffectsForEnemy(ActionAgent _enemy)
        {
            if (SceneInfo.Inst == null) return;
            if (SceneInfo.Inst.GlobalEffects == null) return;

            foreach (GlobalEffect ge in SceneInfo.Inst.GlobalEffects)
            {
                if (ge.target != Target.Enemy && ge.target != Target.All) continue; 

                ActionAgent.SetAbilities(_enemy, ge.effectID); 
            }
        }
    }

    public static class SceneInfo
    {
        public static ISceneInfo Inst = null;
    }


}
