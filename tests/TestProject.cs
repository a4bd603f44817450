/*
 * Copies the sample project into a new, uniquely named temporary folder for each caller, keeping
 * its folder layout. The assembly attribute makes xUnit run every test in the assembly one at a
 * time.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace org.renlarex.tests
{
    /// <summary>
    /// a fresh copy of examples/sample-project in a temporary folder
    /// </summary>
    public static class TestProject
    {
        public static string Copy()
        {
            // Goes four levels up from the test binaries' folder, so the result depends on how
            // deep the build output sits.
            string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "examples", "sample-project"));
            string target = Path.Combine(Path.GetTempPath(), "lws-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cutting the source prefix off each file path keeps the file's relative path
                // under the new folder.
                string copy = target + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }
    }
}
