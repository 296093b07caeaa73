/*
 * Runs sample argument arrays through the CommandLineParser call and checks which profile name
 * comes out, for the long and short option, no arguments and a misspelled option.
 */
using CommandLine;
using Releaser.Model;
using Xunit;

namespace Releaser.Tests
{
    public class StartupArgumentsTests
    {
        // The parse App.OnAppStartup runs; without a profile name the app starts at the profile selector.
        [Theory]
        [InlineData(new[] { "--profile", "Demo" }, "Demo")]
        [InlineData(new[] { "-p", "Demo" }, "Demo")]
        [InlineData(new string[0], null)]
        [InlineData(new[] { "--profil", "Demo" }, null)]
        public void ProfileArgument_ParsedAsTheAppDoes(string[] args, string expectedProfile)
        {
            StartupArguments startupArguments = null;

            // WithParsed runs only on a successful parse, so the misspelled --profil leaves
            // startupArguments null and ?. yields null. An empty array parses but sets no
            // ProfileName.
            Parser.Default.ParseArguments<StartupArguments>(args)
                .WithParsed(x => startupArguments = x);

            Assert.Equal(expectedProfile, startupArguments?.ProfileName);
        }
    }
}
