/* Base for the kinds whose highest level reached is kept (body styles, part kinds). */
namespace data
{
	public class LevelData : BaseData
	{
		public string name_;
		public int icon_;
		public int levelLimit_;
		public int levelHigh_;

		public override void NewGame()
		{
			levelHigh_ = 0;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, levelHigh_);
		}

		public override void Deserialize(java.io.InputStream s)
		{
			levelHigh_ = kairo.unity.util.StreamUtil.ReadInt(s);
		}
	}
}
