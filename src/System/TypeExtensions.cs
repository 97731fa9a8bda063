using System.Collections.Generic;

namespace System
{
    public static class TypeExtensions
    {
        /// <summary>
        /// All the types of the loaded assemblies that derive from the type.
        /// </summary>
        public static List<Type> FindAllSubclasses(this Type type)
        {
            List<Type> subclasses = new List<Type>();
            foreach (Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // GetTypes throws ReflectionTypeLoadException when a type of an assembly cannot
                // load, which ends the whole search.
                foreach (Type candidate in assembly.GetTypes())
                {
                    // IsSubclassOf excludes the type itself and never matches the implementers of
                    // an interface.
                    if (candidate.IsSubclassOf(type))
                    {
                        subclasses.Add(candidate);
                    }
                }
            }
            return subclasses;
        }

        public static T GetAttribute<T>(this Type type, bool inherit) where T : Attribute
        {
            // Gives null when the attribute is absent. Throws AmbiguousMatchException when more
            // than one is found.
            return (T)Attribute.GetCustomAttribute(type, typeof(T), inherit);
        }

        /// <summary>
        /// The element type of an array or a List, or null for any other type.
        /// </summary>
        public static Type GetArrayOrListType(this Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            // Only List<T> itself matches. IList<T> and classes deriving from List<T> give null.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
