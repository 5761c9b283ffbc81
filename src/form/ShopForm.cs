namespace form
{
	/// <summary>Item ids the shop reports separately in its purchase log.</summary>
	public static class ShopForm
	{
		public const int ITEM_ID_REPAIR_KIT_G = 901;
		public const int ITEM_ID_REPAIR_KIT_S = 902;
		public const int ITEM_ID_REPAIR_KIT_M = 903;
		public const int ITEM_ID_REPAIR_KIT_L = 904;
		public const int ITEM_ID_REPASS_KIT = 905;
		public const int ITEM_ID_COMPOSE_MATERIAL = 906;
		public const int ITEM_ID_LOBBY_LIFE_SETUP_1 = 907;
	}
}
