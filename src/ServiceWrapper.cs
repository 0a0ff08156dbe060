using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Finds the service of contract T on the application server and opens a session channel to it.
    /// The endpoint is named after the contract: net.tcp://host:port/ followed by T's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String host, String port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
