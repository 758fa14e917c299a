/*
 * Shared base for battle steps, holding the battle state and the factory used to queue further
 * steps.
 */
using System;
using UnityEngine;

public abstract class StepBase : IDisposable, IStep
{
	protected BattleState _battle;
    protected CoreStepsFactory _factory;
    protected ModelLocator loc { get { return ModelLocator.instance; } }
	
    public StepBase(BattleState battle, CoreStepsFactory factory)
    {
        this._battle = battle;
        this._factory = factory;
    }

	/// <summary>
	/// Draws from the battle's random source with the bounds Mathf.RoundToInt(attribute * 0.7) and
	/// attribute + 1; for 100 those are 70 and 101.
	/// </summary>
	protected int DoRoll(int attribute)
	{
		return _battle.random.Next(Mathf.RoundToInt(attribute * 0.7f), attribute+1);
	}

	public abstract void Start(Action onEnded); 

	/// <summary>
	/// Releases only the battle; the factory stays referenced.
	/// </summary>
	public virtual void Dispose()
	{		
		_battle = null;
	}
}
