using System.ServiceModel;

namespace KactusDiscovery
{
    // Canal de T hacia el servicio de nombre servicio del servidor de aplicaciones en direccion (net.tcp://host:puerto).
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string direccion, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
