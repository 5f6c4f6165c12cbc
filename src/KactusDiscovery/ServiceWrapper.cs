using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF de contrato T hacia el servidor de aplicaciones Kactus (host y puerto).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            // Every call on Channel passes through ChannelProxy.Invoke.
            Channel = (T)new ChannelProxy(new ChannelFactory<T>(binding, address).CreateChannel()).GetTransparentProxy();
        }

        /// <summary>
        /// Entrega las fallas del transporte como CommunicationException, tal como lo hace WCF en .NET,
        /// y libera el canal perdido (Mono deja pasar la IOException o la SocketException del socket).
        /// </summary>
        class ChannelProxy : RealProxy, IRemotingTypeInfo
        {
            private readonly T channel;

            public ChannelProxy(T channel) : base(typeof(T))
            {
                this.channel = channel;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                // Lets casts such as (IClientChannel) on Channel succeed, as they would on the
                // real channel.
                return fromType.IsInstanceOfType(channel);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                try
                {
                    // The same args array is returned, so ref and out values written by the call
                    // reach the caller.
                    object retorno = call.MethodBase.Invoke(channel, args);
                    return new ReturnMessage(retorno, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    Exception error = ex.InnerException;
                    if (error is IOException || error is SocketException)
                    {
                        ((ICommunicationObject)channel).Abort();
                        error = new CommunicationException(error.Message, error);
                    }
                    return new ReturnMessage(error, call);
                }
            }
        }
    }
}
