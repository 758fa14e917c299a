/*
 * Lazily creates the game's IConfig by finding a type named GameConfiguration in the
 * Assembly-CSharp assembly through reflection, caching it in the shared Instance.
 */
using System;
using UnityEngine;

namespace Commons
{
	/// <summary>
	/// Config factory.
	/// </summary>
	public class ConfigFactory
	{
		private IConfig _config = null;
		private readonly string _assemblyPostFix = ", Assembly-CSharp";
		
		public static readonly ConfigFactory Instance = new ConfigFactory();
		public ConfigFactory()
		{
		}
		
		public IConfig GetGameConfig
		{
			get
			{
				if(_config == null)
				{
					var type = Type.GetType("GameConfiguration" + _assemblyPostFix);
					if(type != null)
					{
						_config = (IConfig)Activator.CreateInstance(type);
						return _config;
					}
					Debug.LogError("GameConfiguration not found");
					// Logs and throws when the type is missing; nothing is cached, so each later
					// access retries the lookup.
					throw new Exception("GameConfiguration not found");
				}
				return _config;
			}
		}
	}
}
