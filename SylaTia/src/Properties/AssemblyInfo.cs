using System.Reflection;

// Helpers.GetVersionNumber shows this version on the login and setting screens.
[assembly: AssemblyTitle("SylaTia")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
