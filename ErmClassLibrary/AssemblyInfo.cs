using System.Reflection;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("ErmClassLibrary")]
// You can specify all the values or you can default the Build and Revision Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion("1.0.31.0")]
[assembly: AssemblyInformationalVersion("1.0.31.0")]
// Make the contents of this assembly shared with the Garmerio.ERM.Service assembly
[assembly: InternalsVisibleTo("Garmerio.ERM.Service")]
