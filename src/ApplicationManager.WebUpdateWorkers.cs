using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using NGWebServiceManager;
using NGPluginManager;
using NGVendor;
using System.ServiceProcess;
using NGSolutionGlobals;
using CheckForUpdatesReturnCodes = NGSolutionGlobals.GlobalEnumerations.CheckForUpdatesReturnCodes;
using WebUpdateFileTypes = NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes;
using WebDownloadStates = NGSolutionGlobals.GlobalEnumerations.WebDownloadStates;
using InstallStates = NGSolutionGlobals.GlobalEnumerations.InstallStates;
using IOReturnCodes = NGSolutionGlobals.GlobalEnumerations.IOReturnCodes;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        //Note: Following method is run as a separate thread, Be cognizant of controlling repeated 
        //      invocation of this method beyond the initial triggering a function for user to manually cancel this query later
        //      as this launches the background thread soon after the calling function returns
        private void CheckPlugInsUpdatesByQueryForAsyncCalls(Object pluginFilterDictionary)
        {
            Dictionary<PlugInQueryField, string> plugInFilterFieldsDictionary = (Dictionary<PlugInQueryField, string>)pluginFilterDictionary;

            string scannerModel, scannerFamily, scannerFirmwareVersion;

            plugInFilterFieldsDictionary.TryGetValue(PlugInQueryField.FAMILY, out scannerFamily);
            plugInFilterFieldsDictionary.TryGetValue(PlugInQueryField.MODEL, out scannerModel);
            plugInFilterFieldsDictionary.TryGetValue(PlugInQueryField.FIRMWARE, out scannerFirmwareVersion);

            //Initialize webUpdates just in case it is incorrectly processed below and subsequently used in the return call further below
            WebUpdates webUpdates = new WebUpdates();

            if (state.WebQueryCancelled)
            {
                CheckForUpdatesCompleteEventArgs allCancelArgs = new CheckForUpdatesCompleteEventArgs(CheckForUpdatesReturnCodes.CancelWebQueryState);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(allCancelArgs);
                //Reset state in anticipation of a subsequent query which may be called right in the heels of this invocation ending
                //This is race condition which cannot be handled effectively
                state.ResetWebQueryState();
                return;
            }

            if (plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.MODEL) && plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.FIRMWARE)
                && plugInFilterFieldsDictionary[PlugInQueryField.MODEL] == "*")
            {//Model could be "*"
                if (plugInFilterFieldsDictionary[PlugInQueryField.FIRMWARE].Length >=8 && !plugInFilterFieldsDictionary[PlugInQueryField.FIRMWARE].Substring(0,8).Contains("-"))
                {
                    //If the project is of hand held type generic, get all updates available to us
                    //Scanners in usage will be of all models and all firmware and the core firmware version check will be executed prior to allowing upload to scanner
                    WebUpdates allPlugInsUpdates = getAllPluginUpdates();

                    if (allPlugInsUpdates.IsValid)
                    {
                        webUpdates = new WebUpdates();
                        webUpdates.IsValid = true;
                        foreach (ScannerPlugInVersion newPlugIn in allPlugInsUpdates.NewPlugins)
                        {
                            if (plugInFilterFieldsDictionary[PlugInQueryField.FIRMWARE].Substring(0, 5).ToUpper() ==
                                newPlugIn.Firmware.Substring(0, 5).ToUpper())
                            {
                                webUpdates.NewPlugins.Add(newPlugIn);
                            }
                        }

                        foreach (ScannerPlugInVersion updatedPlugIn in allPlugInsUpdates.PluginUpdates)
                        {
                            if (plugInFilterFieldsDictionary[PlugInQueryField.FIRMWARE].Substring(0, 5).ToUpper() == 
                                updatedPlugIn.Firmware.Substring(0, 5).ToUpper())
                            {
                                webUpdates.PluginUpdates.Add(updatedPlugIn);
                            }
                        }
                    }
                    else
                    {
                        webUpdates = new WebUpdates();
                        webUpdates.IsValid = false;
                    }
                }
                else
                {
                    //Scanner may be disconnected or is in the factory mode in which case the firmware matching need not occur
                    webUpdates = new WebUpdates();
                    webUpdates.IsValid = true;
                }
                webUpdates.CurrentType = WebUpdateFileTypes.PluginsCombined;
            }
            else if (plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.MODEL) && plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.FIRMWARE))
            {
                webUpdates = GetPlugInsUpdatesForScnModelAndFW(scannerModel, scannerFirmwareVersion);
                webUpdates.CurrentType = WebUpdateFileTypes.PluginsCombined;
            }
            else if (plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.MODEL))
            {
                webUpdates = GetPlugInsUpdatesForScnModel(scannerModel);
                webUpdates.CurrentType = WebUpdateFileTypes.PluginsCombined;
            }
            else if (plugInFilterFieldsDictionary.ContainsKey(PlugInQueryField.FAMILY))
            {
                webUpdates = GetPlugInsUpdatesForScnFamily(scannerFamily);
                webUpdates.CurrentType = WebUpdateFileTypes.PluginsCombined;
            }

            if (!webUpdates.IsValid && state.WebQueryCancelled)
            {
                CheckForUpdatesCompleteEventArgs cancelArgs = new CheckForUpdatesCompleteEventArgs(CheckForUpdatesReturnCodes.CancelWebQueryState);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(cancelArgs);    
            }
            else if (!webUpdates.IsValid && state.WebQueryError)
            {
                //we must end the current update check if there was a webquery error
                CheckForUpdatesCompleteEventArgs notReachableArgs = new CheckForUpdatesCompleteEventArgs(CheckForUpdatesReturnCodes.WebQueryFailed);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(notReachableArgs);
            }
            else if (!webUpdates.IsValid)
            {//Some other rare unclassified error has happened
                CheckForUpdatesCompleteEventArgs unclassifiedArgs = new CheckForUpdatesCompleteEventArgs(CheckForUpdatesReturnCodes.Unclassified);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(unclassifiedArgs);
            }

            state.ResetWebQueryState();

            if (webUpdates.IsValid)
            {
                CheckForUpdatesCompleteEventArgs upadateExistsArgs = new CheckForUpdatesCompleteEventArgs(
                    webUpdates.ApplicationUpdates, webUpdates.NewPlugins, webUpdates.PluginUpdates, CheckForUpdatesReturnCodes.UpdateExists);

                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(upadateExistsArgs);
            }
        }

        //Method targets force web updates to be checked BEFORE updates can be downloaded and installed
        //This is especially essential to make sure right plugins are upated for connected scanners
        //Following method is run as a separate thread, Be cognizant of controlling repeated 
        //invocation of this method beyond the initial triggering a function for user to manually cancel this query later
        //as this launches the background thread soon after the calling function returns

        private WebUpdates GetPlugInsUpdatesForScnFamily(string scannerFamily)
        {
            //Initialize the return variable to an empty structure
            WebUpdates pluginUpdatesAvailable = new WebUpdates();

            if (state.WebQueryCancelled)
            {
                return pluginUpdatesAvailable;
            }

            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();
            WebUpdates pluginUpdates;

            //This background thread is guaranteed to run in this instance because we are explicitly launching a thread to run this method from the event handler that calls this method
            lock (allPlugins)
            {
                /*make a web service call to create a hash of all the plug-ins that are available.
                 * this will return the full set of plugins in the database */
                webServiceManager.PluginListByFamilyAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByFamily(scannerFamily);
                //This API releases currnet lock and allows another function execute till pulseall for the lock is called
                //The pulseall call is type as this current lock which allows this wait to be exited and code proceeds
                Monitor.Wait(allPlugins);
                webServiceManager.PluginListByFamilyAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdatesAvailable;
                }

                pluginUpdates = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdatesAvailable.NewPlugins = pluginUpdates.NewPlugins;
                pluginUpdatesAvailable.PluginUpdates = pluginUpdates.PluginUpdates;

                pluginUpdatesAvailable.CurrentType = WebUpdateFileTypes.PluginsCombined;
                pluginUpdatesAvailable.IsValid = true;
            }
            return pluginUpdatesAvailable;
        }

        //Method targets force web updates to be checked BEFORE updates can be downloaded and installed
        //This is especially essential to make sure right plugins are upated for connected scanners
        //Following method is run as a separate thread, Be cognizant of controlling repeated 
        //invocation of this method beyond the initial triggering a function for user to manually cancel this query later
        //as this launches the background thread soon after the calling function returns

        private WebUpdates GetPlugInsUpdatesForScnModel(string scannerModel)
        {
            //Initialize the return variable to an empty structure
            WebUpdates pluginUpdatesAvailable = new WebUpdates();

            if (state.WebQueryCancelled)
            {
                return pluginUpdatesAvailable;
            }

            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();
            WebUpdates pluginUpdates;
            
            //This background thread is guaranteed to run in this instance because we are explicitly launching a thread to run this method from the event handler that calls this method
            lock (allPlugins)
            {
                /*make a web service call to create a hash of all the plug-ins that are available.
                 * this will return the full set of plugins in the database */
                webServiceManager.PluginListByModelAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByModel(scannerModel);
                //This API releases currnet lock and allows another function execute till pulseall for the lock is called
                //The pulseall call is type as this current lock which allows this wait to be exited and code proceeds
                Monitor.Wait(allPlugins);
                webServiceManager.PluginListByModelAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdatesAvailable;
                }

                pluginUpdates = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdatesAvailable.NewPlugins = pluginUpdates.NewPlugins;
                pluginUpdatesAvailable.PluginUpdates = pluginUpdates.PluginUpdates;

                pluginUpdatesAvailable.CurrentType = WebUpdateFileTypes.PluginsCombined;
                pluginUpdatesAvailable.IsValid = true;
            }
            return pluginUpdatesAvailable;
        }

        //Method targets force web updates to be checked BEFORE updates can be downloaded and installed
        //This is especially essential to make sure right plugins are upated for connected scanners
        //Following method is run as a separate thread, Be cognizant of controlling repeated 
        //invocation of this method beyond the initial triggering a function for user to manually cancel this query later
        //as this launches the background thread soon after the calling function returns

        private WebUpdates GetPlugInsUpdatesForScnModelAndFW(string scannerModel, string firmwareVersion)
        {
            //Initialize the return variable to an empty structure
            WebUpdates pluginUpdatesAvailable = new WebUpdates();

            if (state.WebQueryCancelled)
            {
                return pluginUpdatesAvailable;
            }

            WebServiceManager webServiceManager = WebServiceManager.GetWebServiceManager();
            WebUpdates pluginUpdates;
            
            //This background thread is guaranteed to run in this instance because we are explicitly launching a thread to run this method from the event handler that calls this method
            lock (allPlugins)
            {
                /*make a web service call to create a hash of all the plug-ins that are available.
                 * this will return the full set of plugins in the database */
                webServiceManager.PluginListByModelandFirmwareVersionAvailableEvent += ws_AllPluginsListAvailableEvent;
                webServiceManager.GetPluginListByModelandFirmwareVersion(scannerModel, firmwareVersion);
                //This API releases currnet lock and allows another function execute till pulseall for the lock is called
                //The pulseall call is type as this current lock which allows this wait to be exited and code proceeds
                Monitor.Wait(allPlugins);
                webServiceManager.PluginListByModelandFirmwareVersionAvailableEvent -= ws_AllPluginsListAvailableEvent;

                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return pluginUpdatesAvailable;
                }

                pluginUpdates = filterForNewAndUpdatedPlugins(allPlugins);
                pluginUpdatesAvailable.NewPlugins = pluginUpdates.NewPlugins;
                pluginUpdatesAvailable.PluginUpdates = pluginUpdates.PluginUpdates;

                pluginUpdatesAvailable.CurrentType = WebUpdateFileTypes.PluginsCombined;
                pluginUpdatesAvailable.IsValid = true;
            }

            return pluginUpdatesAvailable;
        }

        private WebUpdates filterForNewAndUpdatedPlugins(WebUpdates allPlugins)
        {
            List<ScannerPlugInVersion> newPlugInList = new List<ScannerPlugInVersion>();
            List<ScannerPlugInVersion> updatedPlugInList = new List<ScannerPlugInVersion>();
            List<ScannerFamily> localPlugInsList = NGPluginManager.PluginManager.GetPluginManager().GetLocalPluginList();

            int scannerFamilyIndex, plugInIndex;
            bool plugInVersionFilteredOut;

            foreach (ScannerPlugInVersion newPlugInVersion in allPlugins.NewPlugins)
            {
                scannerFamilyIndex = localPlugInsList.IndexOf(new ScannerFamily(newPlugInVersion.Family));
                if (scannerFamilyIndex >= 0)
                {
                    plugInIndex = localPlugInsList[scannerFamilyIndex].ScannerPlugInList.IndexOf(new ScannerPlugIn(newPlugInVersion.Family, newPlugInVersion.Name));
                    if (plugInIndex >= 0)
                    {
                        plugInVersionFilteredOut = false;
                        foreach(ScannerPlugInVersion localPlugInVersion in localPlugInsList[scannerFamilyIndex].ScannerPlugInList[plugInIndex].ScannerPlugInVersionList.Values)
                        {
                            if (String.Compare(newPlugInVersion.Revision, localPlugInVersion.Revision) > 0)
                            {
                                //If the revision number is greater, it's an upgrade
                                updatedPlugInList.Add(newPlugInVersion);
                                plugInVersionFilteredOut = true;
                                break;
                            }
                            else if (String.Compare(newPlugInVersion.Revision, localPlugInVersion.Revision) == 0)
                            {
                                //If the revision number is the same, but builds are different, it's an update
                                if (newPlugInVersion.Build > localPlugInVersion.Build)
                                {
                                    updatedPlugInList.Add(newPlugInVersion);
                                    plugInVersionFilteredOut = true;
                                    break;
                                }
                                else
                                {
                                    plugInVersionFilteredOut = true;
                                    break;
                                }
                            }
                        }

                        if (plugInVersionFilteredOut == false)
                        {
                            //Pick last revision for now, simply needed for finding if an upgrade is available and selecting a plug-in for updating
                            //But there is no consoildated way to handle picking of couple of plug-ins for downloading and 
                            //Resulting in duplicate downloads 1 for new and 1 for obsolete
                            //With single plug-in file, picking each deduct plug-in will pick the same file for the same firmware, just different date information
                            if (String.Compare(newPlugInVersion.Revision, localPlugInsList[scannerFamilyIndex].ScannerPlugInList[plugInIndex].ScannerPlugInVersionList.Last().Value.Revision) < 0)
                            {
                                //If revision number is less, it's a downgrade
                                updatedPlugInList.Add(newPlugInVersion);
                            }
                        }
                    }
                    else
                    {
                        newPlugInList.Add(newPlugInVersion);
                    }
                }
                else
                {
                    newPlugInList.Add(newPlugInVersion);
                }
            }

            return new WebUpdates() { NewPlugins = newPlugInList, PluginUpdates = updatedPlugInList, 
                CurrentType = WebUpdateFileTypes.PluginsCombined, IsValid = true};
        }

        //Method to call from main thread to cancel background querry in progress
        //All new operations will restart and issue fresh queries anyway
        //Since querry is a synchronous task, background task needs to be cancelled explicitly
        //Instead of allowing our background running thread to control the WS call, we will allow background thread to fire a WS call and then wait for all queries to fail or succeed
        //When invoking the call to abort the query though the boolean flags will cause the query to not start and a result null returned
        //This way we will be guaranteee to only invoke the call without a wait

        private void CancelWebQuery()
        {
            //Set the boolean flags and cancel the background query
            state.WebQueryCancelled = true;

            //Pulse all currently locked objects to exit
            lock (allPlugins)
            {
                Monitor.PulseAll(allPlugins);
            }
            lock (appUpdateManifest)
            {
                Monitor.PulseAll(appUpdateManifest);
            }
            lock (appUpdateManifestDownloadURL)
            {
                Monitor.PulseAll(appUpdateManifestDownloadURL);
            }
        }

        //Method to download plug-ins asynchronously, the construct is oddly designed because of the overhead associated with .Net background threading mechanism
        //Instetad of making the method run in background thread, CB parameters are more reliable
        private void DownloadUpdatesAsync(WebUpdates webUpdates, WebUpdateFileTypes DownloadType)
        {
            //This will store total size of files downloading in bytes, the factory check for available disk space for all downloads and app update is accurate
            //Because we are supplying downloadlsit aggregate API that will timeout in 5minutes no matter what, we need to base download timeout on aggregate file size rather than individual file sizes
            long totalFileDownloadSize = 0;

            //following container through which paths are mapped have to be local to this method rather than as member variables
            //because of the undefined nature of invocation time across different call backs
            Dictionary<string, string> downloadURLToLocalPathDictionary = new Dictionary<string, string>();

            string destinationLocalPath = Paths.Temp.TrimEnd('\\') + Path.DirectorySeparatorChar;

            switch (DownloadType)
            {
                case WebUpdateFileTypes.PluginsNew:
                    {
                        foreach (ScannerPlugInVersion plugin in webUpdates.NewPlugins)
                        {
                            if (plugin.DownloadURL != "")
                            {
                                //Following line determines the actual file name from the download URL
                                Uri fileName = new Uri(new Uri(destinationLocalPath), Uri.UnescapeDataString(new Uri(plugin.DownloadURL).Segments[new Uri(plugin.DownloadURL).Segments.Length - 1]));
                                downloadURLToLocalPathDictionary[plugin.DownloadURL] = fileName.LocalPath;
                            }
                        }
                        totalFileDownloadSize += GetTotalPlugInsSize(webUpdates.NewPlugins);
                        break;
                    }
                case WebUpdateFileTypes.PluginsUpgrade:
                    {
                        foreach (ScannerPlugInVersion plugin in webUpdates.PluginUpdates)
                        {
                            if (plugin.DownloadURL != "")
                            {
                                //Following line determines the actual file name from the download URL
                                Uri fileName = new Uri(new Uri(destinationLocalPath), Uri.UnescapeDataString(new Uri(plugin.DownloadURL).Segments[new Uri(plugin.DownloadURL).Segments.Length - 1]));
                                downloadURLToLocalPathDictionary[plugin.DownloadURL] = fileName.LocalPath;
                            }
                        }
                        totalFileDownloadSize += GetTotalPlugInsSize(webUpdates.PluginUpdates);
                        break;
                    }
                case WebUpdateFileTypes.ApplicationUpdatesDownload:
                    {
                        //Populate the list of DLL files to be downloaded, always download app updates to temp path
                        foreach (ApplicationUpdate appUpdate in webUpdates.ApplicationUpdates)
                        {
                            if (appUpdate.AbsoluteSourcePath != "" && appUpdate.AbsoluteTargetPath != "")
                            {
                                downloadURLToLocalPathDictionary.Add(appUpdate.AbsoluteSourcePath, appUpdate.AbsoluteTargetPath + ".123Update");
                            }
                        }
                        totalFileDownloadSize += GetTotalAppUpdatesSize(webUpdates.ApplicationUpdates);
                        break;
                    }
                case WebUpdateFileTypes.PluginsCombined:
                    {
                        List<ScannerPlugInVersion> downloadPlugInsList = new List<ScannerPlugInVersion>();

                        downloadPlugInsList.AddRange(webUpdates.NewPlugins);
                        downloadPlugInsList.AddRange(webUpdates.PluginUpdates);

                        foreach (ScannerPlugInVersion plugin in downloadPlugInsList)
                        {
                            if (plugin.DownloadURL != "")
                            {
                                //Following line determines the actual file name from the download URL
                                Uri fileName = new Uri(new Uri(destinationLocalPath), Uri.UnescapeDataString(new Uri(plugin.DownloadURL).Segments[new Uri(plugin.DownloadURL).Segments.Length - 1]));
                                downloadURLToLocalPathDictionary[plugin.DownloadURL] = fileName.LocalPath;
                            }
                        }
                        totalFileDownloadSize += GetTotalPlugInsSize(downloadPlugInsList);
                        break;
                    }
            }

            if (downloadURLToLocalPathDictionary.Count == 0)
            {
                //raise the download status event
                NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(WebDownloadStates.WebDownloadComplete));
                state.ResetWebDownloadState();
                return;
            }
            else
            {   
                state.ResetWebDownloadState();

                //all set, Get Going...
                WebServiceManager.GetWebServiceManager().DownLoadListEvent += ws_DownLoadListEvent;
                WebServiceManager.GetWebServiceManager().DownloadListProgressEvent += ws_DownloadListProgressEvent;
                WebServiceManager.GetWebServiceManager().DownloadList(downloadURLToLocalPathDictionary, totalFileDownloadSize);
            }
        } //DownloadUpdatesAsync end

        //Attempt to download the app update manifest instead of obtaining and referring to download URL
        //Downloads to a temp folder so as to not override existing manifest version , the check for need to update the manifest needs to be done outside
        //WS manager doesnt seem to have a mechanism to reliably detect local machine host name used in the remote URL 
        //when downloading locally from a safe zone prior to debugging, the local host name for the app server is congiurable as well
        //equating the local host name got from NG SOLUTION XML file fails because remote name is explicitly used instead of local name
        private bool downloadAppUpdateManifest(string downloadFromURL, string downloadToPath)
        {
            WebServiceManager ws = WebServiceManager.GetWebServiceManager();
            Dictionary<string, string> downloadURLToLocalPathDictionary = new Dictionary<string, string>();

            downloadURLToLocalPathDictionary.Add(downloadFromURL, downloadToPath);

            lock (appUpdateManifest)
            {
                state.ResetWebDownloadState();

                ws.DownLoadListEvent += ws_AppUpdateManifestDownLoadEvent;
                ws.DownloadList(downloadURLToLocalPathDictionary, 25000L);

                //This API releases currnet lock and allows another function execute till pulseall for the lock is called
                //The pulseall call is type as this current lock which allows this wait to be exited and code proceeds
                Monitor.Wait(appUpdateManifest);

                ws.DownLoadListEvent -= ws_AppUpdateManifestDownLoadEvent;

                if (state.CancelState || state.ErrorState)
                {
                    return false;
                }
            }

            //Further check to make sure file is a available on paths 
            //Sometime an incorrect file name or a file that's being transferred in is referenced
            if (!File.Exists(downloadToPath))
            {
                state.WebDownloadError = true;
                return false;
            }

            return true;
        }

        //Following method resets all important members required for subsequent operations
        private void resetFileDownLoadState()
        {
            WebServiceManager.GetWebServiceManager().DownLoadListEvent -= ws_DownLoadListEvent;
            WebServiceManager.GetWebServiceManager().DownloadListProgressEvent -= ws_DownloadListProgressEvent;
            state.ResetWebDownloadState();
        }

        //Method to cancel the current downloads in progress
        private void CancelWebDownloads()
        {
            state.WebDownloadCancelled = true;
            WebServiceManager.GetWebServiceManager().CancelDownloads();

            //inform the dependent modules along these lines
            RestoreAppUpdateChangesAndCleanUp(new List<ApplicationUpdate>());
        }

        //Method to install updates asynchronously, the construct is oddly designed because of the overhead associated with .Net background threading mechanism
        //Instetad of making the method run in background thread, CB parameters are more reliable
        private bool InstallUpdatesAsync(Object updatesList, WebUpdateFileTypes InstallType)
        {
            state.ResetInstallationState();

            switch (InstallType)
            {
                case WebUpdateFileTypes.PluginsNew:
                case WebUpdateFileTypes.PluginsUpgrade:
                case WebUpdateFileTypes.PluginsCombined:
                    {
                        ParameterizedThreadStart PluginInstallThread = new ParameterizedThreadStart(installPluginsAsync);
                        Thread installThread = new Thread(PluginInstallThread);
                        installThread.Start(updatesList);   
                        break;
                    }
                case WebUpdateFileTypes.ApplicationUpdates:
                case WebUpdateFileTypes.ApplicationUpdatesDownload:
                    {
                        ParameterizedThreadStart appUpdateInstallStart = new ParameterizedThreadStart(installAppUpdatesAsync);
                        Thread installThread = new Thread(appUpdateInstallStart);
                        installThread.Start(updatesList);
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }

        //Method that carriers copy of DLL that need to be overwriten in destination path
        //Replacing in the background thread for which parameterized thread type signatures need to be used
        //Callbacks communicate completion and cancellation
        private void installAppUpdatesAsync(Object appUpdatesList)
        {
            List<ApplicationUpdate> appUpdates = (List<ApplicationUpdate>)appUpdatesList;
            bool manifestSaved = false;

            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationInProgress, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));

            if (appUpdates.Count == 0)
            {
                NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationComplete, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));
                return;
            }

            FileInfo file;

            //UI May choose to show progress based on each file and like webdownloads give a generic complete once all the files are copied
            foreach (ApplicationUpdate appUpdate in appUpdates)
            {
                file = new FileInfo(appUpdate.AbsoluteTargetPath + ".123Update");
                if (file.Exists && GetFileMD5HashHEX(file) == appUpdate.CheckSum.ToLower().Trim())
                {
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs(((appUpdates.IndexOf(appUpdate) * 100) / appUpdates.Count), appUpdates.IndexOf(appUpdate),
                        appUpdate.AbsoluteTargetPath, IOReturnCodes.Success));                
                }
                else
                {
                    state.InstallationError = true;
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs(((appUpdates.IndexOf(appUpdate) * 100) / appUpdates.Count), appUpdates.IndexOf(appUpdate),
                        appUpdate.AbsoluteTargetPath, IOReturnCodes.CheckSumNotMatch));
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationError, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));
                    RestoreAppUpdateChangesAndCleanUp(appUpdates);
                    return;
                }

                if (state.InstallationCancelled)
                {
                    RestoreAppUpdateChangesAndCleanUp(appUpdates);
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationCancel, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));
             
                    return;
                }
            }

            try
            {
                appUpdateManifest.FileUpdates = appUpdates;
                appUpdateManifest.SaveManifest(APP_UPDATE_MANIFEST_FILE);
                manifestSaved = true;
            }
            catch (Exception)
            {
                state.InstallationError = true;
                NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationError, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));
                RestoreAppUpdateChangesAndCleanUp(appUpdates);
                return;
            }

            //All files have been copied with a success back in client caller
            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationComplete, WebUpdateFileTypes.ApplicationUpdatesDownload, manifestSaved));
        }

        //Removes the downloaded update files listed in the persisted manifest (or in updates when no manifest was saved) and deletes the manifest
        //If a previous update that was incompletey installed left that a temp .xml file and a temp folder, the ensuing updated would clobber those fies
        private void RestoreAppUpdateChangesAndCleanUp(List<ApplicationUpdate> updates)
        {
            try
            {
                if (!appUpdateManifest.LoadManifest(APP_UPDATE_MANIFEST_FILE))
                    appUpdateManifest.FileUpdates = new List<ApplicationUpdate>(updates);

                foreach(ApplicationUpdate currentAppUpdate in appUpdateManifest.FileUpdates)
                {
                    File.Delete(currentAppUpdate.AbsoluteTargetPath + ".123Update");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    appUpdateManifest.FileUpdates.Clear();
                    File.Delete(APP_UPDATE_MANIFEST_FILE);
                }
                catch (Exception)
                {
                }
            }
        }

        //Imports the downloaded plug-ins in the background thread for which parameterized thread type signatures need to be used
        //Callbacks communicate completion and cancellation
        private void installPluginsAsync(Object plugInsList)
        {
            List<ScannerPlugInVersion> downloadPlugInsList = (List<ScannerPlugInVersion>)plugInsList;
            
            int uploadFilesCount = 0;

            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationInProgress, WebUpdateFileTypes.PluginsCombined, false));

            //Loops through the new plugins to import
            string plugInDownloadURL;
            string[] pathSegments;
            string errorString;
            IOReturnCodes ioStatusCode;
            
            foreach (ScannerPlugInVersion plugin in downloadPlugInsList)
            {
                plugInDownloadURL = plugin.DownloadURL;

                //Check to see if the user has cancelled the installation
                if (state.InstallationCancelled)
                {
                    cleanUpTempPlugIns(downloadPlugInsList);
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationCancel, WebUpdateFileTypes.PluginsCombined, false));
                    //This ends the asynchronous process of importing plug-ins
                    return;
                }

                uploadFilesCount++;

                if (!Uri.IsWellFormedUriString(plugInDownloadURL, UriKind.RelativeOrAbsolute))
                {
                    state.InstallationError = true;
                    NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs(((uploadFilesCount * 100) / downloadPlugInsList.Count), uploadFilesCount,
                        "Invalid Path", IOReturnCodes.SourceAndTargetPathValidityFail));
                }
                else
                {
                    pathSegments = new Uri(plugInDownloadURL).Segments;

                    if (File.Exists(Paths.Temp + "\\" + Uri.UnescapeDataString(pathSegments[pathSegments.Length - 1])))
                    {
                        errorString = "";
                        ioStatusCode = ImportPlugin(Paths.Temp + "\\" + Uri.UnescapeDataString(pathSegments[pathSegments.Length - 1]), out errorString);
                        NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs(((uploadFilesCount * 100) / downloadPlugInsList.Count), 
                            uploadFilesCount, errorString, ioStatusCode));
                    }
                    else
                    {
                        state.InstallationError = true;
                        NGEvents.GetManager().InstallUpdatesProgressEventRaiser(new InstallUpdatesProgressEventArgs(((uploadFilesCount * 100) / downloadPlugInsList.Count), uploadFilesCount,
                             pathSegments[pathSegments.Length - 1], IOReturnCodes.SourceAndTargetPathValidityFail));
                    }
                }

                if (state.InstallationError)
                {
                    cleanUpTempPlugIns(downloadPlugInsList);
                    NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationError, WebUpdateFileTypes.PluginsCombined, false));
                    //This ends the asynchronous process of importing plug-ins
                    return;
                }
            }

            //No cancellations or errors are flagged above, clean up installation
            cleanUpTempPlugIns(downloadPlugInsList);

            //control will reachhere only in case of a successful completion
            NGEvents.GetManager().InstallUpdateEventRaiser(new InstallUpdateEventArgs(InstallStates.InstallationComplete, WebUpdateFileTypes.PluginsCombined, false));
        }

        private void cleanUpTempPlugIns(List<ScannerPlugInVersion> plugInsList)
        {
            foreach (ScannerPlugInVersion plugin in plugInsList)
            {
                try
                {
                    string[] pathSegments = new Uri(plugin.DownloadURL).Segments;
                    File.Delete(Paths.Temp + "\\" + Uri.UnescapeDataString(pathSegments[pathSegments.Length - 1]));
                }
                catch (Exception)
                {
                }
            }
        }

        //Method to cancel the installation in progress
        private void CancelInstallation()
        {
            if (appUpdateManifest != null)
            {
                //Delete the staged update copies of the files listed in the manifest
                foreach (ApplicationUpdate manifestUpdate in appUpdateManifest.FileUpdates)
                {
                    if (File.Exists(manifestUpdate.AbsoluteTargetPath + ".123Update"))
                    {
                        try
                        {
                            File.Delete(manifestUpdate.AbsoluteTargetPath + ".123Update");
                        }
                        catch { }
                    }
                }

                //Delete the update manifest if it exists
                if (File.Exists(APP_UPDATE_MANIFEST_FILE))
                {
                    try
                    {
                        File.Delete(APP_UPDATE_MANIFEST_FILE);
                    }
                    catch { }
                }
            }

            state.InstallationCancelled = true;
        }

        //Generate a report that displays the webupdates available, called within the current thread created to control complete searching process
        private void GenerateCheckForUpdatesActivityReport(WebUpdates webUpdates, string fileName)
        {
            string fileWriteBuffer = "";
            
            if (webUpdates.ApplicationUpdates.Count > 0)
            {
                fileWriteBuffer += "Application Updates" + Environment.NewLine;
                foreach (ApplicationUpdate appUpdate in webUpdates.ApplicationUpdates)
                {
                    fileWriteBuffer += " " + appUpdate.Name + ": " + appUpdate.Version + Environment.NewLine;
                }
                fileWriteBuffer += Environment.NewLine + Environment.NewLine;
            }

            if (webUpdates.NewPlugins.Count > 0)
            {
                fileWriteBuffer += "New Plug-ins" + Environment.NewLine;
                foreach (ScannerPlugInVersion newPlugIn in webUpdates.NewPlugins)
                {
                    newPlugIn.IsAvailable = true;
                    fileWriteBuffer += " " + newPlugIn.FullName + Environment.NewLine;
                }
                fileWriteBuffer += Environment.NewLine + Environment.NewLine;
            }
            if (webUpdates.PluginUpdates.Count > 0)
            {
                fileWriteBuffer += "Updated Plug-ins" + Environment.NewLine;
                foreach (ScannerPlugInVersion updatedPlugIn in webUpdates.PluginUpdates)
                {
                    updatedPlugIn.IsAvailable = true;
                    fileWriteBuffer += " " + updatedPlugIn.FullName + Environment.NewLine;
                }
                fileWriteBuffer += Environment.NewLine + Environment.NewLine;
            }
            if (fileWriteBuffer == "")
            {
                fileWriteBuffer = "No New Updates";
            }

            fileWriteBuffer += (Environment.NewLine + Environment.NewLine + DateTime.Now);
            File.WriteAllText(fileName, fileWriteBuffer);
        }

        private void webServiceManager_WebServiceQueryStartedEvent(object sender, WebServiceQueryStartedEventArgs args)
        {
            if (args.Status == WebServiceQueryStatus.RequestFailure)
            {
                state.WebQueryError = true;
            }
        }

        private void webServiceManager_AppUpdateManifestURLAvailableEvent(object sender, URLAvailableEventArgs args)
        {
            lock (appUpdateManifest)
            {
                if (args.URLAvailableStatus == WebServiceQueryStatus.Success)
                {
                    appUpdateManifestDownloadURL = args.AvailableURL;
                }
                else
                {
                    appUpdateManifestDownloadURL = string.Empty;
                    state.WebQueryError = true;
                }
                Monitor.PulseAll(appUpdateManifest);
            }
        }

        private void webServiceManager_AllPluginsListAvailableEvent(object sender, PluginsListAvailableEventArgs args)
        {
            lock (allPlugins)
            {
                //Following Update type identifies the type of updates handled by the current web service call
                if (args.uRLAvailableStatus != WebServiceQueryStatus.RequestFailure)
                {
                    allPlugins.NewPlugins = args.PluginVersionList;
                    allPlugins.PluginUpdates.Clear();
                    allPlugins.ApplicationUpdates.Clear();
                    //This is an assumption that''s resetted after the completion of the external call, a value between the plugin and app updates is not possible externally
                    allPlugins.CurrentType = WebUpdateFileTypes.PluginsNew;
                    allPlugins.IsValid = true;
                }
                else
                {
                    state.WebQueryError = true;
                    allPlugins.IsValid = false;
                }

                Monitor.PulseAll(allPlugins);
            }
        }

        private void webServiceManager_PluginListByFamilyAvailableEvent(object sender, PluginsListAvailableEventArgs args)
        {

        }

        private void webServiceManager_PluginListByModelAvailableEvent(object sender, PluginsListAvailableEventArgs args)
        {

        }
    }
}
