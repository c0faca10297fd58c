using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("SABnzbd Monitor")]
[assembly: InternalsVisibleTo("SABnzbdMonitor.Tests")]
