using Net;
using UnityEngine;

namespace IxvoDex.Tests
{
    /// <summary>
    /// This provider mocks service calls.
    /// </summary>
    public class ServiceProviderMock : ServiceProvider
    {
        /// <summary>
        /// This hides the base Instance rather than overriding it. The cast throws
        /// InvalidCastException when the shared instance is another provider type.
        /// </summary>
        public new ServiceProviderMock Instance
        {
            get { return (ServiceProviderMock)ServiceProvider.Instance; }
        }

        public override RemoteService getRemoteService()
        {
            // Every remote call goes through the mock, so each path a test uses must be registered
            // first.
            return CreateService<RemoteServiceMock>();
        }

        /// <summary>
        /// Just print an error telling the service is not mocked. All test need this service should be redone but this class is now the implementation of this service.
        /// </summary>
        public override HTTPPostService getHTTPPostService()
        {
            Debug.LogError("HTTPPostService call is not mocked!");
            // Only logged: the real service is still returned.
            return base.getHTTPPostService();
        }

        /// <summary>
        /// Just print an error telling the service is not mocked. All test need this service should be redone but this class is now the implementation of this service.
        /// </summary>
        public override WebResourceService getWebResourceService()
        {
            Debug.LogError("WebResourceService call is not mocked!");
            return base.getWebResourceService();
        }
    }
}
