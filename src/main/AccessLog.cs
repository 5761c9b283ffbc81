namespace main
{
	/** Kinds of goods bought with medals, passed to SubMedal as the use type of the purchase. */
	public static class AccessLog
	{
		public enum BuyType
		{
			Box = 20,
			Fuel,
			Nitro,
			Repair,
			RepairS,
			RepairM,
			RepairL,
			Repass,
			ComposeMaterial,
			LobbyLife1,
			Other,
		}
	}
}
