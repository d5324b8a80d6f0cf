// How the close of a session is logged is one enumeration, RemoteDesktopManager.AddOn.ConnectionLogCloseMode,
// also used by its simple name in the program.
global using ConnectionLogCloseMode = RemoteDesktopManager.AddOn.ConnectionLogCloseMode;
