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

		/// <summary>
		/// Records of one type with the same id are the same record: an update arrives as a new
		/// record of one already kept.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as WithIdObjectVar;
			if (other == null || Id == null || other.GetType() != GetType())
				return ReferenceEquals(this, obj);
			return Id == other.Id;
		}

		public override int GetHashCode()
		{
			return Id == null ? base.GetHashCode() : Id.GetHashCode();
		}
	}
}
