// Stand-in for the Smooth.Slinq test scaffolding (asset store): the shared workload that the Slinq-vs-Linq
// comparison components in src/Smooth/Slinq/Test run each frame.
using System.Collections.Generic;
using Smooth.Algebraics;
using Smooth.Collections;

namespace Smooth.Slinq.Test
{
    public static class SlinqTest
    {
        /// <summary>How many times each comparison component repeats its query per frame.</summary>
        public static int loops = 10;

        /// <summary>Two lists of pairs whose first items partly overlap (0..99 and 50..149).</summary>
        public static List<Smooth.Algebraics.Tuple<int, int>> tuples1 = MakeTuples(0, 100);
        public static List<Smooth.Algebraics.Tuple<int, int>> tuples2 = MakeTuples(50, 100);

        /// <summary>Equality of pairs by their first item only.</summary>
        public static IEqualityComparer<Smooth.Algebraics.Tuple<int, int>> eq_1 =
            new KeyEqualityComparer<Smooth.Algebraics.Tuple<int, int>, int>(t => t._1);

        private static List<Smooth.Algebraics.Tuple<int, int>> MakeTuples(int start, int count)
        {
            var list = new List<Smooth.Algebraics.Tuple<int, int>>(count);
            for (int i = 0; i < count; i++) list.Add(Smooth.Algebraics.Tuple.Create(start + i, (start + i) * 7 % 13));
            return list;
        }
    }
}
