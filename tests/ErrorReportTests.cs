/*
 * Checks the one-line report each host writes to standard error when a Rendering handler throws.
 * In all three programs the quotes in the message become apostrophes. Only PerlinNoiseShader names
 * Silverlight 2 and doubles the backslash. Report captures standard error around a run of host
 * events.
 */
using System;
using System.IO;
using System.Windows.Media;
using Host;
using Xunit;

namespace Tests
{
    public class ErrorReportTests
    {
        // Runs the events with standard error, where the stand-in page shows reports, captured.
        static string Report(Plugin host, params string[] events)
        {
            // Saved so the finally block can put it back even when Run throws; otherwise later
            // writes to standard error, in this or other tests, would go into this StringWriter.
            TextWriter error = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                foreach (string e in events)
                {
                    host.Run(e);
                }
            }
            finally
            {
                Console.SetError(error);
            }
            // TrimEnd removes the trailing line break, so the DoesNotContain check below looks
            // only inside the report itself.
            return captured.ToString().TrimEnd();
        }

        static void Throw(object sender, EventArgs e)
        {
            throw new InvalidOperationException("bad \"value\" in C:\\dir");
        }

        [Fact]
        public void UnhandledErrorsAreReportedToThePage()
        {
            Plugin shader = new Plugin("PerlinNoiseShader");
            // The throwing handler is attached to the static Rendering event right before each
            // host runs its single frame.
            CompositionTarget.Rendering += Throw;
            string report = Report(shader, "frames 1");
            // In the C# literal, \\\\ stands for two backslashes. This report escapes the path for
            // a JavaScript string, turns the inner quotes into apostrophes and must fit on one
            // line.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight 2 Application bad 'value' in C:\\\\dir", report);
            Assert.DoesNotContain("\n", report);

            Plugin project = new Plugin("PerlinProject");
            CompositionTarget.Rendering += Throw;
            // These two programs keep the single backslash of the message, though their quotes
            // still become apostrophes.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application bad 'value' in C:\\dir", Report(project, "frames 1"));

            Plugin voxel = new Plugin("VoxelSpacing");
            CompositionTarget.Rendering += Throw;
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application bad 'value' in C:\\dir", Report(voxel, "frames 1"));
        }
    }
}
