namespace form
{
	/// <summary>Form-wide constants: the human layers of AppData.humans_ (indexed by Human.type_).</summary>
	public static class Form
	{
		public const int MESH_Z_CHARACTER = game.Human.HUMAN_TYPE_BASE;
		public const int MESH_Z_CRAFTWOMAN = 2;
		public const int MESH_Z_CHARACTER1 = game.Human.HUMAN_TYPE_ENGINE_MACHINE;
	}
}
