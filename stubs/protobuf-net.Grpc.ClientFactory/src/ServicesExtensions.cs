// Replacement for protobuf-net.Grpc.ClientFactory, which is not served here. AddCodeFirstGrpcClient
// hands on to Grpc.Net.ClientFactory's options and protobuf-net.Grpc's code-first client.
using System;
using Grpc.Net.Client;
using Grpc.Net.ClientFactory;
using Microsoft.Extensions.DependencyInjection;
using ProtoBuf.Grpc.Client;

namespace ProtoBuf.Grpc.ClientFactory
{
    public static class ServicesExtensions
    {
        public static IServiceCollection AddCodeFirstGrpcClient<T>(this IServiceCollection services, Action<GrpcClientFactoryOptions> configureClient) where T : class
        {
            // This registers one shared singleton client, unlike the library, which returns an
            // IHttpClientBuilder.
            return services.AddSingleton(_ =>
            {
                var options = new GrpcClientFactoryOptions();
                configureClient(options);
                var channelOptions = new GrpcChannelOptions();
                foreach (var action in options.ChannelOptionsActions)
                    action(channelOptions);
                return GrpcChannel.ForAddress(options.Address, channelOptions).CreateGrpcService<T>();
            });
        }
    }
}
