using System.Runtime.CompilerServices;

// The tests reach the program's internal classes (LockManager, SecurityProviderRegistry, ...).
[assembly: InternalsVisibleTo("Services.Tests")]
