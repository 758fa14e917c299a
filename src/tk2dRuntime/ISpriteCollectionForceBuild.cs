namespace tk2dRuntime
{
	/// <summary>
	/// Sprite collections that reference a sprite collection require building
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Returns true if the sprite collection's underlying data is referenced
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// Forces the instance to build its data, even if it's stale
		/// </summary>
		void ForceBuild();
	}
}
