// Stands in for the maker's framework (EVMETOR.Core): start-up contracts and the type finder that
// discovers start-up tasks, upgrade packages and entity mappings in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EVMETOR.Core
{
    /// <summary>A start-up task, found by the type finder and run in ascending Order.</summary>
    public interface IStartupTask
    {
        int Order { get; }
        string Description { get; }
        void Execute();
    }

    public interface IInitialization
    {
        void Initialize();
    }

    public interface ITypeFinder
    {
        IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true);
        IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true);
    }

    /// <summary>
    /// Finds the classes assignable to a type in the assemblies of the current AppDomain, after
    /// loading the assemblies of the application's bin folder that are not loaded yet. Non-public
    /// classes are included. An open generic type (e.g. EntityMappingConfiguration&lt;&gt;) matches
    /// every class that derives from or implements a closed form of it.
    /// </summary>
    public class AppDomainTypeFinder : ITypeFinder
    {
        public IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses = true)
        {
            return FindClassesOfType(typeof(T), onlyConcreteClasses);
        }

        public IEnumerable<Type> FindClassesOfType(Type assignTypeFrom, bool onlyConcreteClasses = true)
        {
            if (assignTypeFrom == null) throw new ArgumentNullException(nameof(assignTypeFrom));

            var result = new List<Type>();
            foreach (var assembly in GetAssemblies())
            {
                foreach (var type in GetTypes(assembly))
                {
                    if (type.IsInterface || !type.IsClass) continue;
                    if (!IsAssignable(assignTypeFrom, type)) continue;
                    if (onlyConcreteClasses && (type.IsAbstract || type.IsGenericTypeDefinition)) continue;
                    result.Add(type);
                }
            }
            return result;
        }

        private static bool IsAssignable(Type assignTypeFrom, Type type)
        {
            try
            {
                return IsAssignableOrThrow(assignTypeFrom, type);
            }
            catch (TypeLoadException)
            {
                // a type whose parent cannot be loaded here (e.g. it needs an assembly that is absent) is no match
                return false;
            }
        }

        private static bool IsAssignableOrThrow(Type assignTypeFrom, Type type)
        {
            if (!assignTypeFrom.IsGenericTypeDefinition)
                return assignTypeFrom.IsAssignableFrom(type);

            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == assignTypeFrom) return true;
            }
            return assignTypeFrom.IsInterface
                && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == assignTypeFrom);
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            if (assembly.IsDynamic) return Enumerable.Empty<Type>();
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                // An assembly whose types cannot be read here holds nothing this application declares.
                return Enumerable.Empty<Type>();
            }
        }

        private static IEnumerable<Assembly> GetAssemblies()
        {
            LoadBinFolderAssemblies();
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>Loads the managed dlls of the bin folder (web: RelativeSearchPath) that are not loaded yet.</summary>
        private static void LoadBinFolderAssemblies()
        {
            var domain = AppDomain.CurrentDomain;
            var binPath = string.IsNullOrEmpty(domain.RelativeSearchPath)
                ? domain.BaseDirectory
                : Path.Combine(domain.BaseDirectory, domain.RelativeSearchPath);
            if (string.IsNullOrEmpty(binPath) || !Directory.Exists(binPath)) return;

            var loaded = new HashSet<string>(domain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(binPath, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (loaded.Add(name.Name))
                        Assembly.Load(name);
                }
                catch (Exception)
                {
                    // Not a managed assembly, or one that cannot load here: it holds no type to find.
                }
            }
        }
    }
}
