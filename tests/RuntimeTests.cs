using System;
using System.IO;
using flex_licensing;
using Xunit;

namespace tests
{
    // The only tests that start or stop the runtime: xunit runs the tests of one class one at a time.
    public class RuntimeTests
    {
        [Fact]
        public void StartAndStopReturnTheRuntimeStatus()
        {
            Assert.Equal(1, CLicenseManager.minitialize());
            Assert.Equal(1, CLicenseManager.mterminate());
        }

        [Fact]
        public void StopWithoutStartPrintsTheMessageAndReturnsZero()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, CLicenseManager.mterminate());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("The C runtime was not started." + Environment.NewLine, output.ToString());
        }
    }
}
