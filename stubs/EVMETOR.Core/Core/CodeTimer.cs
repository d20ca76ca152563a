// Stands in for the maker's framework (EVMETOR.Core): times a piece of code for the start-up log.
using System;
using System.Diagnostics;

namespace EVMETOR.Core
{
    public static class CodeTimer
    {
        /// <summary>Runs action 'iterations' times and returns a printable summary (elapsed time, CPU time, GC counts).</summary>
        public static string Time(string name, int iterations, Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            if (iterations < 1) iterations = 1;

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            int[] gcCounts = new int[GC.MaxGeneration + 1];
            for (int i = 0; i <= GC.MaxGeneration; i++) gcCounts[i] = GC.CollectionCount(i);

            var process = Process.GetCurrentProcess();
            TimeSpan cpuStart = process.TotalProcessorTime;
            var watch = Stopwatch.StartNew();
            for (int i = 0; i < iterations; i++) action();
            watch.Stop();
            process.Refresh();
            TimeSpan cpu = process.TotalProcessorTime - cpuStart;

            var gc = new string[gcCounts.Length];
            for (int i = 0; i < gcCounts.Length; i++) gc[i] = string.Format("Gen{0}={1}", i, GC.CollectionCount(i) - gcCounts[i]);

            return string.Format("{0}: {1} iteration(s), elapsed {2} ms, CPU {3} ms, GC {4}",
                name, iterations, watch.ElapsedMilliseconds, (long)cpu.TotalMilliseconds, string.Join(" ", gc));
        }
    }
}
