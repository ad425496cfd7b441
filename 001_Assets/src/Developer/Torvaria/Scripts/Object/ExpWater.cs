/*
 * Serializable holder for experience amounts, level values, counts and a start flag; the empty
 * constructor leaves every field at zero or false.
 */
using System;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    [Serializable()]
    public class ExpWater
    {
        public float                    Exp;
        public float                    RemainExp;
        public int                      Level;
        public int                      DummyLevel;
        public int                      Count;
        public int                      TotalCount;
        public bool                     IsStart;

        public ExpWater()
        {

        }
    }
}
