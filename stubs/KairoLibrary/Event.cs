// Stand-in for the maker's framework: event code flags.
namespace KairoLibrary
{
	public static class Event
	{
		/** ORed into a touch value: the value is delivered as is, without a key mapping. */
		public const int MASK_DIRECT = 0x10000000;
	}
}
