/*
 * Checks the window's title and settings at start, and that AddHistory keeps debug lines only
 * while Debug is "true"; the assembly attribute turns off parallel test runs across the whole
 * assembly.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MicroViewer.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheWindowOpensWithTheSettingsAndShowsDebugLinesOnlyWhenDebugIsOn()
        {
            using (Form1 form = new Form1())
            {
                Assert.Equal("MicroViewer 1.0", form.Text);
                Assert.Equal("false", form.configSystem.Debug);
                form.AddHistory("plain line", false);
                // A debug line written while Debug is "false" is dropped, and it is not added
                // later when Debug turns on.
                form.AddHistory("debug line", true);
                form.configSystem.Debug = "true";
                form.AddHistory("second debug line", true);
                Assert.Contains("plain line", form.listBoxHistory.Items.Cast<string>());
                Assert.DoesNotContain("debug line", form.listBoxHistory.Items.Cast<string>());
                Assert.Contains("second debug line", form.listBoxHistory.Items.Cast<string>());
            }
        }
    }
}
