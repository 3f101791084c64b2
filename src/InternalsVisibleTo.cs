using System.Runtime.CompilerServices;

// The tests reach the recent-file list the way ApplicationManager does.
[assembly: InternalsVisibleTo("DorriLia.Tests")]
