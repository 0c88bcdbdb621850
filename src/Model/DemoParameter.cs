namespace FalconDemo.Model
{
    using Knx.Bus.Common.Configuration;

    /// <summary>
    /// One connection as the connection manager lists it: the connector's parameters under the
    /// name the user gave them.
    /// </summary>
    public class DemoParameter
    {
        public DemoParameter(ConnectorParameters parameter, string displayName)
        {
            Parameter = parameter;
            DisplayName = displayName;
        }

        public ConnectorParameters Parameter { get; }

        public string DisplayName { get; set; }

        public string Name => Parameter.Name;

        public ConnectorTypes Type => Parameter.Type;

        public string MacAddress { get; set; }
    }
}
