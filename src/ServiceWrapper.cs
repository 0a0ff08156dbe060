using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Finds the service of contract T on the application server and opens a session channel to it.
    /// valueA is the server's host name or address, valueB its port; the endpoint is named after
    /// the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
