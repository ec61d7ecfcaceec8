using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Renterel")]
[assembly: AssemblyProduct("Renterel 4")]
[assembly: AssemblyCompany("MelriNor")]
[assembly: ComVisible(false)]
// Major.minor feeds the licence code (Renterel4Application.CreateLicentieCode) and the update check.
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]
