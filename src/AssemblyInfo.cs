using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Torritix.Services.SupportAssist.CommonUtilities;
using Torritix.Services.SupportAssist.Logger;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("AutoUpgradeHelper")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Torritix Inc.")]
[assembly: AssemblyProduct("AutoUpgradeHelper")]
[assembly: AssemblyCopyright("Copyright © 2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("6f3c2a8e-4b1d-4e7a-9c5f-2d8b1e0a7c34")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("3.5.0.0")]
[assembly: AssemblyFileVersion("3.5.0.0")]

[assembly: SecurityPermission(SecurityAction.RequestMinimum, UnmanagedCode = true)]
