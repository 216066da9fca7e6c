/*
 * String constants naming three server types: Gold, Test and Head.
 */
namespace TalnoVo.Smart.Core
{
	public static class ServerTypes
	{
		public const string GOLD = "Gold";
		public const string TEST = "Test";
		public const string HEAD = "Head";
	}
}
