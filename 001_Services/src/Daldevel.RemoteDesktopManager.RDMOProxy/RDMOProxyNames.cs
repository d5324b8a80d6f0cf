// The interfaces of the online service's client are used by their simple names throughout the program.
global using ICloudDataSource = Daldevel.RemoteDesktopManager.RDMOProxy.ICloudDataSource;
global using IRDMOClient = Daldevel.RemoteDesktopManager.RDMOProxy.IRDMOClient;
