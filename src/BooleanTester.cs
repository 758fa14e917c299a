/// <summary>
/// Boolean tester.
/// </summary>
public class BooleanTester
{
    public bool current;
    public bool last;
	
	protected bool _changeToPositive;
	protected bool _changeToNegative;
	protected bool _toggle;
	
	public BooleanTester() : this(false)
	{
		
	}
	
	/// <summary>
	/// The argument seeds the previous state, so the first update compares against it; current
	/// starts false.
	/// </summary>
	public BooleanTester(bool last)
    {
		this.current = false;
		this.last = last;
	}
	
	public bool changeToPositive
    {
		get { return _changeToPositive; }
	}
	
	public bool changeToNegative
    {
		get { return _changeToNegative; }
	}
	
	public bool toggle
    {
		get { return _toggle; }
	}

    /// <summary>
    /// Every test overwrites last, so it is restored before the second and third tests to make all
    /// three compare against the same previous value; only the toggle test leaves last equal to
    /// newState. Example: last false, newState true gives positive true, negative false, toggle
    /// true, and last becomes true.
    /// </summary>
    public void updateStates(bool newState)
    {
		bool lastOld = this.last;
		
		_changeToPositive = testPositiveOn(newState);
		this.last = lastOld;

		_changeToNegative = testNegativeOn(newState);
		this.last = lastOld;
		
		_toggle = testToggleOn(newState); 
	}
	
    protected bool testPositiveOn(bool newState)
    {
        this.current = newState;
        bool result = this.current && !this.last;
        this.last = this.current;
        return result;
    }

    protected bool testNegativeOn(bool newState)
    {
        this.current = newState;
        bool result = !this.current && this.last;
        this.last = this.current;
        return result;
	}
	
    protected bool testToggleOn(bool newState)
    {
        this.current = newState;
        bool result = (this.current != this.last);
        this.last = this.current;
        return result;
    }
}
