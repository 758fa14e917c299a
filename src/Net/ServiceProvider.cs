/*
 * Creates each request component on its own new GameObject under a single 'Services' container
 * built when ServiceProvider is first used, so every getter returns a fresh instance.
 */
using Commons;
using UnityEngine;

namespace Net
{
    public class ServiceProvider
    {
        public static ServiceProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        public ServiceProvider()
        {
            _container.name = "Services";
            _container.AddComponent<DontDestroyMe>();
        }

        public virtual RemoteService getRemoteService()
        {
            return CreateService<RemoteService>();
        }

        public virtual WebResourceService getWebResourceService()
        {
            return CreateService<WebResourceService>();
        }

        public virtual HTTPPostService getHTTPPostService()
        {
            return CreateService<HTTPPostService>();
        }

        protected T CreateService<T>() where T : AbstractRequest
        {
            // Each child gets a 'Service_' name with a 10-character random suffix; the added
            // component is returned, not the GameObject.
            return new GameObject { transform = { parent = _container.transform }, name = "Service_" + RandomUtils.Instance.FastString(10) }.AddComponent<T>();
        }

        private static ServiceProvider _instance = new ServiceProvider();

        private readonly GameObject _container = new GameObject();
    }

}
