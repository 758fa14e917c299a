/*
 * Base for achievement progress reporting: subclasses override RegisterProgress, which throws in
 * this base, and report through SendProgress. The reply reaches the caller's callback through
 * InternalSendProgressResponse.
 */
using System;
using System.Collections.Generic;

namespace Net {
    public class AchievementAPI : AbstractAPI {
        public AchievementAPI() {
        }

		public virtual void RegisterProgress(Dictionary<Bean.AchievementEvent, int> events) {
            throw new System.Exception("Implemented method");
        }

		/// <summary>
		/// A null callback casts to null and then throws on Invoke.
		/// </summary>
		protected virtual void InternalSendProgressResponse(SharedObject resultObj, object internalParams) {
            ((Action<SharedObject>)internalParams).Invoke(resultObj);
        }

		protected void SendProgress(Dictionary<Bean.Achievement, int> achievements, Action<SharedObject> callback) {
            var data = new SharedObject();

            // One item per achievement carrying its Id and quantity; an empty dictionary still
            // sends a request with no items.
            foreach (KeyValuePair<Bean.Achievement, int> entry in achievements) {
                // generate list of achievement id with its corresponding quantity
                var questData = new ObjectVar();
                questData.set("aid", entry.Key.Id);
                questData.set("q", entry.Value);
                data.addItem(questData);
            }

            ServiceProvider.Instance.getRemoteService().Call(data, "acas", InternalSendProgressResponse,
                                                      GenericNetworkProblemsHandler, callback);
        }
	}
}
