/*
 * Stores, loads, opens and publishes connection play lists, each kept as one serialized file in
 * the play list directory, named after the play list plus a fixed suffix. Opening walks the items,
 * keeps only those from the current data source whose connection can still be found, and opens
 * them one after another with a wait between each. SaveOpenConnections records the open temp
 * sessions under a reserved name that GetPlayListNames hides, and OpenDefaultPlayList falls back
 * to that reserved list when the configured default can't be loaded. Load failures are logged and
 * become null; save and rename failures become false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{    
    public static class PlayListService
    {
        public static string PlayListFolder;

        // --------------------------------------------------------------------------------------------------------------------	
        public static ConnectionPlayList ClonePlayList(ConnectionPlayList source, bool adaptDataSourceToLocal)
        // --------------------------------------------------------------------------------------------------------------------    
        {
            // The constructor takes only the name and the items; description, wait time and image
            // data are copied after it.
            ConnectionPlayList result = new ConnectionPlayList(source.Name, source.List);
            result.Description = source.Description;
            result.WaitTime = source.WaitTime;
            result.Image = source.Image;
            result.ImageMD5 = source.ImageMD5;

            // Each item's data source ID is replaced with the current one, so OpenPlayList's data
            // source check will accept every item of the result.
            if (adaptDataSourceToLocal)
            {
                foreach (ConnectionPlayListItem item in result.List)
                {
                    item.DataSourceID = ConnectionService2.CurrentDataSource.ID;
                }
            }

            return result;
        }

        public static void DeletePlayList(string name)
        {
            string path = GetConnectionPlayListFilePath(name);

            // Deleting a name that has no file does nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        // ---------------------------------------------------------------------------------------------	
        public static ConnectionPlayList ValidatePlayList(ConnectionPlayList source)
        // ---------------------------------------------------------------------------------------------    
        {
            // Delegates to the dialogs layer; no checks happen in this class.
            return Diagnostics2.Dialogs.CloneConnectionPlayList(source);
        }

        // --------------------------------------------------------------------------------------
        public static void OpenPlayList(ConnectionPlayList playlist, bool openAsTemp)
        // --------------------------------------------------------------------------------------    
        {
            // A null list, such as LoadPlayList returns on failure, is ignored.
            if (playlist == null)
            {
                return;
            }           

            foreach (ConnectionPlayListItem item in playlist.List)
            {
                // Items from another data source, or whose connection can't be found, are skipped
                // without notice.
                if (item.DataSourceID == ConnectionService2.CurrentDataSource.ID)
                {
                    Connection connection = ConnectionService2.FindConnection(item.ConnectionID, null);
                    if (connection != null)
                    {
                        OpenConnectionMode mode = OpenConnectionMode.Normal;
                        if (openAsTemp)
                        {
                            mode = OpenConnectionMode.Temp;
                        }

                        OpenConnectionParameter parameters = new OpenConnectionParameter(mode);
                        // Keeps the application from taking focus as each connection of the batch
                        // opens.
                        parameters.FocusApplication = false;

                        OpenResult connectionForm = ConnectionService2.OpenConnection(connection, parameters, null);
                        // Pauses for the list's WaitTime after each connection so its form can
                        // appear before the next one starts; the total delay grows with the number
                        // of items opened.
                        Diagnostics2.Dialogs.WaitForAsyncFormToAppear(playlist.WaitTime);
                    }
                }
            }
        }

        public static void OpenPlayList(string name, bool openAsTemp)
        {
            // A name whose file fails to load gives null, which OpenPlayList ignores.
            OpenPlayList(LoadPlayList(name), openAsTemp);
        }        

        // ------------------------------------------------
        public static ConnectionPlayList LoadPlayList(string name)
        // ------------------------------------------------    
        {
            try
            {
                // The name goes into the file path as given; any failure is logged and reported as
                // null.
                return ObjectSerializer.LoadFromFile<ConnectionPlayList>(GetConnectionPlayListFilePath(name), false);
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
                return null;
            }
        }        

        // -------------------------------------------------
        public static ConnectionPlayList[] LoadAllPlayLists()
        // -------------------------------------------------    
        {
            // Every file in the directory is tried, whatever its extension; a file that fails to
            // deserialize is logged and left out instead of stopping the whole load.
            string[] listFiles = System.IO.Directory.GetFiles(AppDirectories.PlayListDirectory);
            List<ConnectionPlayList> resultList = new List<ConnectionPlayList>();
            {
                foreach (string listPath in listFiles)
                {
                    ConnectionPlayList list = null;
                    try
                    {
                        list = ObjectSerializer.LoadFromFile<ConnectionPlayList>(listPath, false);
                    }
                    catch (Exception e)
                    {
                        Logger.HandleError(e);
                    }

                    if (list != null)
                    {
                        resultList.Add(list);
                    }
                }
            }

            return resultList.ToArray();
        }

        // ---------------------------------------------
        public static string[] GetPlayListNames()
        // ---------------------------------------------    
        {
            string[] listFiles = System.IO.Directory.GetFiles(AppDirectories.PlayListDirectory);
            List<string> resultList = new List<string>();
            {
                foreach (string path in listFiles)
                {
                    // Names come from file names, not from the Name stored inside each file.
                    string availableName = Path.GetFileNameWithoutExtension(path);

                    // The reserved list written by SaveOpenConnections is left out of the names
                    // returned.
                    if (!IsAReservedPlayListName(availableName))
                    {
                        resultList.Add(availableName);
                    }
                }
            }

            return resultList.ToArray();
        }

        // ---------------------------------------------
        public static void OpenDefaultPlayList()
        // ---------------------------------------------    
        {
            // Play lists open at startup only in paid editions, and not when the default option
            // equals a particular string-table value.
            if (!LicenseManager.IsPaidEdition || OptionManager.CurrentOption.DefaultPlayList == StringTable.DecodeString(928567))
            {
                return;
            }

            ConnectionPlayList list = null;
            if (!string.IsNullOrEmpty(OptionManager.CurrentOption.DefaultPlayList))
            {
                list = LoadPlayList(OptionManager.CurrentOption.DefaultPlayList);
            }

            // A missing or unloadable default clears the option, which saves the options if the
            // value changed, and then tries the reserved list of last open connections.
            if (list == null)
            {
                SetDefaultPlayList(string.Empty);
                list = LoadPlayList(StringTable.DecodeString(928640));
            }

            if (list == null)
            {
                return;
            }

            // Connections are collected first, so nothing is opened or asked when none of them
            // resolve in the current data source.
            List<Connection> connectionList = new List<Connection>();
            foreach (ConnectionPlayListItem playListItem in list.List)
            {
                if (playListItem.DataSourceID == ConnectionService2.CurrentDataSource.ID)
                {
                    Connection connection = ConnectionService2.FindConnection(playListItem.ConnectionID, null);
                    {
                        if (connection != null)
                        {
                            connectionList.Add(connection);
                        }
                    }
                }
            }
            if (connectionList.Count == 0)
            {
                return;
            }


            // Either way a new unnamed list built from the resolved connections is opened, not the
            // loaded list, so the skipped items are already gone.
            if (!OptionManager.CurrentOption.PlayListConfirmationAtStartup)
            {
                //Open immediately at startup without confirmation
                OpenPlayList(new ConnectionPlayList(string.Empty, connectionList.ToArray()), false);
            }
            else
            {
                //Ask a confirmation at startup
                ConnectionPlayList filteredList = Diagnostics2.Dialogs.AskConfirmationForStartup(connectionList.ToArray());
                // A null result from the confirmation dialog means nothing is opened.
                if (filteredList != null)
                {
                    OpenPlayList(filteredList, false);
                }
            }
        }

        // ---------------------------------------------------					
        public static bool RenamePlayList(string oldName, string name)
        // ---------------------------------------------------					
        {
            // Empty names fail; an unchanged name succeeds without touching any file.
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (oldName == name)
            {
                return true;
            }

            try
            {
                ConnectionPlayList original = LoadPlayList(oldName);
                if (original == null)
                {
                    return false;
                }
                original.Name = name;
                // Saves under the new name first, with an overwrite question if that file exists,
                // and deletes the old file only after the save succeeded, so a failure or a
                // declined question leaves the original file in place.
                if (SavePlayList(original, false))
                {
                    DeletePlayList(oldName);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is reported through the dialogs layer with the old name, and the
                // method returns false.
                bool unused = Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToRenameXList, oldName), false);
                bool exceptionWasLogged = Logger.IsRetryable(ex);

                return false;
            }
        }

        public static void SaveOpenConnections()
        {
            // With no temp sessions the reserved file is removed, so OpenDefaultPlayList's
            // fallback finds no stale list.
            SessionRecord[] tempSources = Diagnostics2.SessionManager.CopyTempConnectionSource;
            if (tempSources.Length == 0)
            {
                DeletePlayList(StringTable.DecodeString(928640));
                return;
            }

            List<ConnectionPlayListItem> tempPlayListItem = new List<ConnectionPlayListItem>();

            foreach (SessionRecord collection in tempSources)
            {
                // Sessions without a connection are left out; each item keeps data source,
                // connection ID, open mode, group and index.
                if (collection.Connection != null)
                {
                    tempPlayListItem.Add(new ConnectionPlayListItem(collection.Connection.DataSourceID, collection.Connection.ID, collection.OpenConnectionMode, collection.Connection.GroupMain, collection.Index));
                }
            }

            // Saved without a dialog, so an existing reserved file is overwritten without asking.
            bool bRes = SavePlayList(new ConnectionPlayList(StringTable.DecodeString(928640), tempPlayListItem.ToArray()), true);
        }

        public static bool SavePlayList(ConnectionPlayList serializableList, bool withoutDialog = true)
        {
            // A null list or an empty name is rejected before any path is built.
            if (serializableList == null || string.IsNullOrEmpty(serializableList.Name))
            {
                return false;
            }

            string path = GetConnectionPlayListFilePath(serializableList.Name);

            try
            {
                // The overwrite question is asked only when withoutDialog is false and the file
                // already exists; declining returns false without writing. The default is true, so
                // callers that omit the argument overwrite without asking.
                if (!withoutDialog)
                {
                    if (File.Exists(path))
                    {
                        if (!Diagnostics2.Dialogs.ShowQuestion(Messages.ThisPlayListNameAlreadyExistsOverwriteIt, false, MessageBoxIcon.Hand))
                        {
                            return false;
                        }
                    }
                }

                ObjectSerializer.SaveToFile(path, serializableList);

                return true;
            }
            catch (Exception ex)
            {
                bool unused = Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToSaveXList, serializableList.Name), false);
                bool exceptionWasLogged = Logger.IsRetryable(ex);

                return false;
            }
        }

        public static void PublishPlayList(ConnectionPlayList playlist)
        {
            if (playlist == null)
            {
                return;
            }

            List<Connection> connectionList = new List<Connection>();
            // Same filtering as OpenDefaultPlayList: only connections from the current data source
            // that can still be found are selected.
            foreach (ConnectionPlayListItem playListItem in playlist.List)
            {
                if (playListItem.DataSourceID == ConnectionService2.CurrentDataSource.ID)
                {
                    Connection connection = ConnectionService2.FindConnection(playListItem.ConnectionID, null);
                    {
                        if (connection != null)
                        {
                            connectionList.Add(connection);
                        }
                    }
                }
            }
            
            // With no notifier set, the collected connections are discarded and nothing is
            // selected.
            if (Diagnostics2.Dialogs.ConnectionNotifier != null)
            {
                Diagnostics2.Dialogs.ConnectionNotifier.SelectConnections(connectionList.ToArray());
            }
        }

        public static void SetDefaultPlayList(string listNameAsDefault)
        {
            // Options are saved only when the value actually changes.
            if (OptionManager.CurrentOption.DefaultPlayList != listNameAsDefault)
            {
                OptionManager.CurrentOption.DefaultPlayList = listNameAsDefault;
                OptionManager.SaveOptions(false);
            }
        }

        // ---------------------------------------------------		
        private static string GetConnectionPlayListFilePath(string name)
        // ---------------------------------------------------	
        {
            // Joins the play list directory with the name and a fixed suffix from the string
            // table.
            return FileUtils.Combine(AppDirectories.PlayListDirectory, name + StringTable.DecodeString(33225));
        }

        // -----------------------------------------------------------------------	
        private static bool IsAReservedPlayListName(string availableName)
        // -----------------------------------------------------------------------	
        {
            // Exact, case-sensitive comparison against the same string-table value that
            // SaveOpenConnections uses as the list name.
            return availableName == StringTable.DecodeString(928640);
        }        
    }
}
