namespace data
{
	/** Item ids the code refers to by name. */
	public static class Item
	{
		/** factory extension: execsScript_[0][1] = cells added per purchase */
		public const int FACTORY_BASE = 60;
	}
}
