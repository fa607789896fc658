using System.ServiceModel;

namespace KactusDiscovery
{
    // Canal de T hacia el servicio valueB del servidor de aplicaciones valueA (net.tcp://host:puerto).
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
