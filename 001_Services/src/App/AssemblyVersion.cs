// The version of the program (the update check compares it with the versions of the appcast).
[assembly: System.Reflection.AssemblyVersion("2018.3.0.0")]
[assembly: System.Reflection.AssemblyFileVersion("2018.3.0.0")]
