using System;

namespace NGPluginManager
{
    /// <summary>
    /// Thrown when a plug-in file cannot be imported; ID says why. For a name clash the message is
    /// the name of the plug-in that is already in the repository.
    /// </summary>
    public class PluginManagerException : Exception
    {
        /// <summary>An import failure of the kind id.</summary>
        public PluginManagerException(ExceptionType id, string message) : base(message)
        {
            ID = id;
        }

        /// <summary>Why the import failed.</summary>
        public ExceptionType ID { get; private set; }
    }
}
