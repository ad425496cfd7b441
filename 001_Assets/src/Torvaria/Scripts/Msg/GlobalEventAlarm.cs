/*
 * Broadcast message of type Msg.Type.GlobalEvent naming one game event from the nested list, with
 * an optional payload that stays null when the one-argument constructor is used.
 */
using Fensanix;
using System;

namespace Torvaria.Msg
{
    public class GlobalEventAlarm : BaseBroadCaster.AMessage
    {
        /// <summary>
        /// Inside this class, Enum resolves to the nested enum below, not to System.Enum.
        /// </summary>
        public readonly Enum e;
        public readonly object p;

        public GlobalEventAlarm(Enum _e) : base(Msg.Type.GlobalEvent)
        {
            e = _e;
        }

        public GlobalEventAlarm(Enum _e, object _p) : base(Msg.Type.GlobalEvent)
        {
            e = _e;
            p = _p;
        }

        public enum Enum
        {
            BuySuccess,
            NewGameOpen,
            NewRegionOpen,
            PuzzleBreakEffect,
            PickBlockUp,
            DiscountCondBlock,
            DiscountCondScoreCombo,
            LevelUp,
            LevelUpAfterDirection,
            GameClearAfterDirection,
            NewConditionOnCenter,
        }
    }
}
