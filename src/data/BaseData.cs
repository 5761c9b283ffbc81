/*
 * Base for data records: holds the type id and a bit-flag word, and supplies do-nothing defaults
 * for the new-game and save hooks that subclasses override.
 */
using java.io;

namespace data
{
    public class BaseData
	{
		/** 種類ID */
		public int			id_;
		/** ビットフラグ */
		public long			flag_;
		
		public BaseData(){
		}
		
		/** ビットチェック */
		public bool Check(long bit){
			return ((flag_ & bit) != 0);
		}
		
		// タイミングフラグ
		public virtual int GetTiming(){
			return 0;
		}
		// 期間があるか
		public virtual bool CheckTerm()
		{
			return false;
		}
		// 見つかるか
		public virtual bool CheckNotFind()
		{
			return false;
		}
		
		public virtual void NewGame(){
		}
		
		public virtual void Deserialize(InputStream stream)
		{
		
		}
		
		public virtual void Serialize(OutputStream os)
		{
		}
	}
}
