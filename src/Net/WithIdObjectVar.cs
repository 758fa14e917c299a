namespace Net
{
	/// <summary>
	/// Record whose id is kept under "_i".
	/// </summary>
	public class WithIdObjectVar : ObjectVar
	{
		public WithIdObjectVar()
		{
		}

		public WithIdObjectVar(ObjectVar other) : base(other)
		{
		}

		public string Id
		{
			get { return getString("_i"); }
			set { set("_i", value); }
		}
	}
}
