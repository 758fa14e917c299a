/*
 * Carries only an achievement's id, which any caller may set.
 */
namespace Bean
{
	public class Achievement
	{
		public string Id { get; set; }
	}
}
