/*
 * Each frame runs SlinqTest.loops Slinq unions of two shared tuple sets with the same comparer,
 * then counts them.
 */
using UnityEngine;

namespace Smooth.Slinq.Test {

    public class UnionSlinq : MonoBehaviour {

        void Update() {
            for (int i = 0; i < SlinqTest.loops; ++i)
                SlinqTest.tuples1.Slinq().Union(SlinqTest.tuples2.Slinq(), SlinqTest.eq_1).Count();
        }

    }

}
