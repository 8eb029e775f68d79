using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("CraftTracker")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ComVisible(false)]
