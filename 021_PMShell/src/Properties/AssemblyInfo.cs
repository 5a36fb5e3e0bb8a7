using System.Reflection;

// The names the registry key of the program's settings is made from (Software\PMShell\PMShell),
// the same that the namespace of the program's entry point gives.
[assembly: AssemblyCompany("PMShell")]
[assembly: AssemblyProduct("PMShell")]
