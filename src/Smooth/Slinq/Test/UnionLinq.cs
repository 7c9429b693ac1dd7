/*
 * Each frame runs SlinqTest.loops LINQ unions of two shared tuple sequences; Count forces each
 * lazy union to evaluate.
 */
using System.Linq;
using Smooth.Algebraics;
using UnityEngine;

namespace Smooth.Slinq.Test {
    public class UnionLinq : MonoBehaviour {

        void Update() {
            for (int i = 0; i < SlinqTest.loops; ++i)
                SlinqTest.tuples1.Union(SlinqTest.tuples2, SlinqTest.eq_1).Count();
        }

    }

}
