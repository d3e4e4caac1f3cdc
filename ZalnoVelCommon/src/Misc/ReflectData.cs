/*
 * Keeps two static per-type caches: one of ReflectData objects and one of prototype instances that
 * GetInstance clones.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZalnoVel.Common.Misc
{
    public sealed class ReflectData
    {
        static IDictionary<Type, ReflectData> g_InstanceCache = new Dictionary<Type, ReflectData>();
        static IDictionary<Type, ICloneable> g_TypeToInstance = new Dictionary<Type, ICloneable>();
        /// <summary>
        /// The first call for a type builds and stores a ReflectData; later calls return that same
        /// object.
        /// </summary>
        public static ReflectData GetMetaData(Type type)
        {
            ReflectData result = g_InstanceCache.ContainsKey(type) ? g_InstanceCache[type] : null;
            if (result == null)
            {
                result = new ReflectData();
                result.Parse(type);
                g_InstanceCache[type] = result;
            }
            return result;
        }

        /// <summary>
        /// For an ICloneable type, the first call constructs one prototype, caches it and returns a
        /// clone, so callers never receive the prototype itself. Other types get a fresh instance
        /// on every call and are not cached. A type with no public parameterless constructor
        /// throws.
        /// </summary>
        public object GetInstance(Type type)
        {
            ICloneable sample = g_TypeToInstance.ContainsKey(type) ? g_TypeToInstance[type] : null;
            if (sample == null)
            {
                ConstructorInfo constructorInfo = type.GetConstructor(Type.EmptyTypes);
                if (constructorInfo == null)
                {
                    throw new System.Exception("error constructor");
                }

                object result = constructorInfo.Invoke(new object[0]);
                sample = result as ICloneable;

                if (sample == null)
                {
                    return result;
                }

                g_TypeToInstance[type] = sample;

            }

            return sample.Clone();

        }

        IDictionary<string, PropertyInfo> _AttributToProperty = new Dictionary<string, PropertyInfo>();


        /// <summary>
        /// Returns null for any name missing from _AttributToProperty rather than throwing.
        /// </summary>
        public PropertyInfo this[string attributName]
        {
            get
            {
                if (!_AttributToProperty.ContainsKey(attributName))
                {
                    return null;
                }
                return _AttributToProperty[attributName];
            }
        }

        /// <summary>
        /// Recurses up the BaseType chain and stops at ICloneable, Object or null; an interface's
        /// BaseType is null.
        /// </summary>
        void Parse(Type type)
        {
            if (type == typeof(ICloneable)
                || type == typeof(Object)
                || type == null)
            {
                return;
            }

            Parse(type.BaseType);

        }

    }
}
