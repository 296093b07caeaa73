/*
 * Command-line options read at startup; -p or --profile names a profile to load.
 */
using CommandLine;

namespace Releaser.Model
{
	public class StartupArguments
	{
		[Option('p', "profile", Required = false, HelpText = @"Name of the profile, to directly load it at startup")]
		public string ProfileName { get; set; }
	}
}
