namespace Net
{
	/// <summary>
	/// SharedObject whose id is kept under "_i" of its record, unless a subclass keeps it elsewhere.
	/// </summary>
	public class WithIdSharedObject : SharedObject
	{
		public WithIdSharedObject()
		{
		}

		public WithIdSharedObject(SharedObject so) : base(so)
		{
		}

		public virtual string Id
		{
			get { return ObjectVar.getString("_i"); }
			set { ObjectVar.set("_i", value); }
		}
	}
}
