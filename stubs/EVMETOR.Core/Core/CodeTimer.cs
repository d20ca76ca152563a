// Stands in for the maker's framework (EVMETOR.Core): times a piece of code for the start-up log.
using System;
using System.Diagnostics;

namespace EVMETOR.Core
{
    public static class CodeTimer
    {
        /// <summary>Runs action 'iterations' times and returns a printable summary with the elapsed time.</summary>
        public static string Time(string name, int iterations, Action action)
        {
            var watch = Stopwatch.StartNew();
            for (int i = 0; i < iterations; i++) action();
            return string.Format("{0}: {1} iteration(s), elapsed {2} ms", name, iterations, watch.ElapsedMilliseconds);
        }
    }
}
