/*
 * Network callback delegates: two receive a game-parameters SharedObject, and two are mock hooks.
 */
using Newtonsoft.Json.Linq;
using Bean;

namespace Net{
	public delegate void WorkOnUserResult(SharedObject gameParamsSharedObject);
	public delegate void WorkOnDataVerResult(SharedObject gameParamsSharedObject);	
	
	public delegate void MockUserData(Bean.UserData userData);
	public delegate void MockGameData();
	
}
