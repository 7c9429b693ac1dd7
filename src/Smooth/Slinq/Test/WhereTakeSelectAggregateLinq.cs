/*
 * Each frame chains a pass-through Where, Take, Select and Aggregate over shared tuples via LINQ,
 * SlinqTest.loops times.
 */
using System.Linq;
using UnityEngine;

namespace Smooth.Slinq.Test {
    public class WhereTakeSelectAggregateLinq : MonoBehaviour {

        void Update() {
            for (int i = 0; i < SlinqTest.loops; ++i)
                SlinqTest.tuples1.Where(t => true).Take(int.MaxValue).Select(t => t).Aggregate(0, (acc, t) => 0);
        }

    }

}
