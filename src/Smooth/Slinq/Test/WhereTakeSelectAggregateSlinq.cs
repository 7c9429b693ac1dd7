/*
 * Each frame repeats the same pass-through Where, Take, Select and Aggregate chain,
 * SlinqTest.loops times, through Slinq wrappers.
 */
using System.Linq;
using UnityEngine;

namespace Smooth.Slinq.Test {
    public class WhereTakeSelectAggregateSlinq : MonoBehaviour {

        void Update() {
            for (int i = 0; i < SlinqTest.loops; ++i)
                SlinqTest.tuples1.Slinq().Where(t => true).Take(int.MaxValue).Select(t => t).Aggregate(0, (acc, t) => 0);
        }

    }

}
