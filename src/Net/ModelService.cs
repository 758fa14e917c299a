/*
 * Defines the abstract store for user data and metrics, reached through one shared instance that
 * is built by reflection from the type name in LOCAL_MODEL_SERVICE; RemoteService reads and sets
 * the static offline flag and fetches the current user through this instance.
 */
using System;
using Bean;

namespace Net
{
    public abstract class ModelService
    {
        public static readonly string LOCAL_MODEL_SERVICE = "LocalModelService, Assembly-CSharp";

        /// <summary>
        /// Determines if the game goes in offline mode. This flag is set when a call to GAE fails with a server or host error.
        /// </summary>
        public static bool OfflineModeOn = false;

        public abstract UserData LoadPersistentUserData();

        public abstract bool ExistsPersistentUserData();

        public abstract void SavePersistentUserData(UserData user);

        public abstract void SetNoBackupFlag(string filePath);

        public abstract UserData GetCurrentUser();

        public abstract void RemoveLocalUserData(UserData user);

        public abstract void SpecificGameMetricsLogError(string message, string stackTrace);
        protected abstract void PostForceUpdateDataVersion(System.Action callback);

        public static ModelService getInstance()
        {
            // Created on the first call and reused afterwards; if Type.GetType cannot resolve the
            // name it returns null and Activator.CreateInstance throws.
            if (_instance == null)
            {
                _instance = (ModelService)Activator.CreateInstance(Type.GetType(LOCAL_MODEL_SERVICE));
            }

            return _instance;
        }

        protected virtual void ClearTransientFields(Bean.UserData userData)
        {
            if (userData != null)
            {
                userData.DataVerId = null;
            }
        }

        public void UpdateDataVersion(SharedObject sharedObject, Action callback)
        {
            MonoBehaviourUtils.ExecuteCoroutine(InitAPI.Instance.UpdateDataVersion(sharedObject,
                delegate ()
                {
                    // The caller's callback is not run here; it is handed to the subclass, so it
                    // fires only if PostForceUpdateDataVersion invokes it.
                    this.PostForceUpdateDataVersion(callback);
                }));
        }

        private static ModelService _instance;
    }

}
