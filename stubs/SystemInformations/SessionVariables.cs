// Stand-in for the maker's SystemInformations library, which no package registry serves: only the members Releaser calls.
using System;

namespace SystemInformations.SessionManager
{
    /// <summary>Facts about the machine and session the program runs in.</summary>
    public class SessionVariables
    {
        public static SessionVariables Instance { get; } = new SessionVariables();

        public string WorkstationName => Environment.MachineName;
    }
}
