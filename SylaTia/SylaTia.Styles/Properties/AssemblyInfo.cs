using System.Reflection;

[assembly: AssemblyTitle("SylaTia.Styles")]
[assembly: AssemblyVersion("1.0.0.0")]
