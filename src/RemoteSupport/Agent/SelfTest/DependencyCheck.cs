/*
 * Lists the references of an assembly that do not load. Each referenced assembly name is handed
 * to the given loader (Assembly.Load in the env self-test); a loader that throws or returns null
 * makes that reference unresolved, reported as "full name: reason".
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RemoteSupport.Agent.SelfTest
{
    internal static class DependencyCheck
    {
        public static IList<string> FindUnresolved(Assembly assembly, Func<AssemblyName, Assembly> loader)
        {
            var unresolved = new List<string>();
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                try
                {
                    if (loader(reference) == null)
                    {
                        unresolved.Add(reference.FullName + ": not found");
                    }
                }
                catch (Exception e)
                {
                    // FileNotFoundException, FileLoadException, BadImageFormatException and the
                    // like all mean the reference cannot be used at run time.
                    unresolved.Add(reference.FullName + ": " + e.GetType().Name + ": " + e.Message);
                }
            }
            return unresolved;
        }
    }
}
