using System;
using System.Reflection;
using System.Runtime.InteropServices;

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersionAttribute("3.0.10.23786")]
[assembly: AssemblyCompanyAttribute("QuareTor")]
[assembly: AssemblyProductAttribute("RetailOperatorToolset")]
[assembly: AssemblyCopyrightAttribute("Copyright 2016")]
[assembly: AssemblyTrademarkAttribute("QuareTor")]
// COM
[assembly: ComVisible(false)]
