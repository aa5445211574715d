// Stand-in for the Cimetrix CIMControlFramework, the host framework that this component runs on.
// The framework is not available here; this is a plain replacement with only the members that the
// component calls, and the host side that starts a component and talks to it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace Cimetrix.Library
{
    /// <summary>
    /// One shared instance of TService for each interface and service pair.
    /// </summary>
    public static class ServiceLocator<TInterface, TService> where TService : TInterface, new()
    {
        private static readonly TInterface mService = new TService();

        public static TInterface Service { get { return mService; } }
    }
}

namespace Cimetrix.CimControlFramework.Configuration
{
    public interface IConfigurationClientService
    {
        T GetParameterValue<T>(string name, T defaultValue);
    }

    /// <summary>
    /// Reads parameters from the appSettings of the running program's configuration file.
    /// </summary>
    public class ConfigurationClientService : IConfigurationClientService
    {
        public T GetParameterValue<T>(string name, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            if (value == null)
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

namespace Cimetrix.Value
{
    /// <summary>
    /// A value carried by a request. GetValue gives the boxed .NET value.
    /// </summary>
    public abstract class AValue
    {
        public abstract object GetValue();
    }

    public class BiValue : AValue
    {
        public BiValue(byte value) { Value = value; }
        public byte Value { get; private set; }
        public override object GetValue() { return Value; }
    }

    public class I4Value : AValue
    {
        public I4Value(int value) { Value = value; }
        public int Value { get; private set; }
        public override object GetValue() { return Value; }
    }

    public class BoValue : AValue
    {
        public BoValue(bool value) { Value = value; }
        public bool Value { get; private set; }
        public override object GetValue() { return Value; }
    }

    public class LValue : AValue
    {
        public LValue(List<AValue> items) { Items = items; }
        public List<AValue> Items { get; private set; }
        public override object GetValue() { return Items; }
    }
}
