/*
 * Provides one shared event hub for file clicks and for web update, download and install progress.
 * Each event has a raiser that reads the handler list from the instance returned by GetManager,
 * copies it to a local and invokes it only when it is non-null, passing the hub as sender. Copying
 * first means that a last handler unsubscribing between the check and the call cannot cause a null
 * invocation.
 */
using System;
using NGSolutionGlobals;

namespace DorriLia
{
    public class NGEvents
    {
        /// <summary>
        /// Set on the first GetManager call and reused after that; the private constructor stops
        /// other code from creating a second hub.
        /// </summary>
        private static NGEvents _Events;

        #region Public Events

        public event EventHandler<FileClickedEventArgs> FileClickedEvent;
        /// <summary>
        /// Does nothing when no handler is attached. Handlers run synchronously on the caller's
        /// thread, and their exceptions propagate to whoever called the raiser.
        /// </summary>
        public void FileClickedEventRaiser(FileClickedEventArgs EventArgs)
        {
            EventHandler<FileClickedEventArgs> FileClicked = GetManager().FileClickedEvent;

            if (FileClicked != null) FileClicked(this, EventArgs);
        }

        public event EventHandler<WebDownloadStatusEventArgs> WebDownloadEvent;
        public void WebDownloadEventRaiser(WebDownloadStatusEventArgs EventArgs)
        {
            EventHandler<WebDownloadStatusEventArgs> WebDownload = GetManager().WebDownloadEvent;

            if (WebDownload != null) WebDownload(this, EventArgs);
        }

        public event EventHandler<WebDownloadProgressEventArgs> WebDownloadProgressEvent;
        public void WebDownloadProgessEventRaiser(WebDownloadProgressEventArgs EventArgs)
        {
            EventHandler<WebDownloadProgressEventArgs> WebDownloadProgess = GetManager().WebDownloadProgressEvent;

            if (WebDownloadProgess != null) WebDownloadProgess(this, EventArgs);
        }

        public event EventHandler<WebUpdateEventArgs> WebUpdateEvent;
        public event EventHandler<WebUpdateCompleteEventArgs> WebUpdateCompleteEvent;

        public void WebUpdateEventRaiser(WebUpdateEventArgs EventArgs)
        {
            EventHandler<WebUpdateEventArgs> WebUpdate = GetManager().WebUpdateEvent;

            if (WebUpdate != null) WebUpdate(this, EventArgs);
        }

        public void WebUpdateCompleteEventRaiser(WebUpdateCompleteEventArgs EventArgs)
        {
            EventHandler<WebUpdateCompleteEventArgs> WebUpdateComplete = GetManager().WebUpdateCompleteEvent;

            if (WebUpdateComplete != null) WebUpdateComplete(this, EventArgs);
        }

        /// <summary>
        /// Raised once an update check has finished; handlers receive the check's results in the
        /// event arguments.
        /// </summary>
        public event EventHandler<CheckForUpdatesCompleteEventArgs> CheckForUpdateCompleteEvent;        
        public void CheckForUpdateCompleteEventRaiser(CheckForUpdatesCompleteEventArgs eventArgs)
        {
            EventHandler<CheckForUpdatesCompleteEventArgs> checkForUpdateOptionsComplete = GetManager().CheckForUpdateCompleteEvent;

            if (checkForUpdateOptionsComplete != null) checkForUpdateOptionsComplete(this, eventArgs);
        }

        public event EventHandler<InstallUpdateEventArgs> InstallUpdateEvent;

        public void InstallUpdateEventRaiser(InstallUpdateEventArgs eventArgs)
        {
            EventHandler<InstallUpdateEventArgs> installUpdateEvents = GetManager().InstallUpdateEvent;

            if (installUpdateEvents != null) installUpdateEvents(this, eventArgs);
        }

        public event EventHandler<InstallUpdatesProgressEventArgs> InstallUpdatesProgressEvent;

        public void InstallUpdatesProgressEventRaiser(InstallUpdatesProgressEventArgs EventArgs)
        {
            EventHandler<InstallUpdatesProgressEventArgs> installUpdatesProgress = GetManager().InstallUpdatesProgressEvent;

            if (installUpdatesProgress != null) installUpdatesProgress(this, EventArgs);
        }

        #endregion

        private NGEvents()
        {
        }

        /// <summary>
        /// Creates the hub lazily. Subscribers and raisers must both go through this instance for
        /// an event to reach its handlers.
        /// </summary>
        public static NGEvents GetManager()
        {
            if (_Events == null)
            {
                _Events = new NGEvents();
            }

            return _Events;
        }
    }
}
