/*
 * Base for game data records built from a server object; each subclass registers itself in its
 * model table through AddNewInstanceToModel.
 */
using Memory;
using Net;
using HutongGames.PlayMaker;
using DorviLor;
using IxvoDex.Commons;
using IxvoDex.Net.P31RestKit;

public delegate void GetElementDelegate(Element element);

public abstract class AbstractGameData : WithIdObjectVar
{
	protected AbstractGameData(ObjectVar other) : base(other) {}
	
	public abstract void AddNewInstanceToModel();
}
