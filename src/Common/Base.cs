/*
 * Holds the measuring unit selected for the whole program and loads the components configuration
 * once, through XmlSerializer, from ComponentsConfig.xml in the program's base directory. The
 * configuration nests a unit's settings, then its focus sensor, then that sensor's channel number.
 * ObjCreator builds an object from a "Namespace.Class,Assembly" type name, DeviceException carries
 * a numeric code beside its message, and RequestHelper casts a named request parameter to the
 * expected value type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Cimetrix.Value;
using TALTALOR.Common.Equipment;

namespace TALTALOR.Common.Base
{
    /// <summary>
    /// What the whole program shares: the measuring unit in use and the components configuration.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Stays null until the first read of ComponentsConfig, then caches the result.
        /// </summary>
        private static ComponentsConfig mComponentsConfig;

        /// <summary>
        /// Starts at 0, which no MetroUnitType member names, meaning no unit is selected.
        /// </summary>
        public static MetroUnitType MetroUnitUseNow { get; set; }

        /// <summary>
        /// Read once from ComponentsConfig.xml beside the program.
        /// </summary>
        public static ComponentsConfig ComponentsConfig
        {
            get
            {
                // If the file is missing or its XML does not deserialize, the getter throws and
                // the cache stays null, so the next read tries again.
                if (mComponentsConfig == null)
                {
                    using (FileStream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ComponentsConfig.xml")))
                    {
                        mComponentsConfig = (ComponentsConfig)new XmlSerializer(typeof(ComponentsConfig)).Deserialize(stream);
                    }
                }
                return mComponentsConfig;
            }
        }
    }

    public class ComponentsConfig
    {
        public MetroUnitConfig MetroUnitA { get; set; }
        public MetroUnitConfig MetroUnitB { get; set; }
    }

    public class MetroUnitConfig
    {
        public FocusSensorConfig FS { get; set; }
    }

    public class FocusSensorConfig
    {
        public int ChanelNo { get; set; }
    }

    public static class ObjCreator
    {
        /// <summary>
        /// Creates an object of the class named "Namespace.Class,Assembly".
        /// </summary>
        public static object CreateObject(string classFullName)
        {
            // Passing true makes an unknown type name throw instead of giving null; the type needs
            // a public parameterless constructor.
            return Activator.CreateInstance(Type.GetType(classFullName, true));
        }
    }

    public class DeviceException : Exception
    {
        public DeviceException(int exceptionCode, string message)
            : base(message)
        {
            mExceptionCode = exceptionCode;
        }
        public int mExceptionCode { get; private set; }
    }

    public static class RequestHelper
    {
        public static T GetParameter<T>(Dictionary<string, AValue> parameters, string name) where T : AValue
        {
            // A missing name throws KeyNotFoundException, and a value of another AValue type
            // throws InvalidCastException.
            return (T)parameters[name];
        }
    }
}
