/*
 * Builds one career record from a tab-separated line and tracks whether it has been found and is
 * still marked new. Load fills the fields in a fixed column order. NewGame resets the found state
 * according to the init flag. Serialize and Deserialize persist only state_ and new_, reading them
 * back in the same order they were written.
 */
using System;

using kairo.unity.util;

using java.lang;
using java.io;

using main;

namespace data
{
	public class CareerData : BaseData
	{
		public const int FLAG_INIT_FIND = 0x0000000000000001;
		
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		
		private static AppData apdat_ = null;
		
		public string name_;
		public string call_;
		public int[] body_;
		public int[] cap_;
		public int money_;
		public int point_;
		public int skill_;
		public int aub_;
		public string explain_;
		
		//ミッションが見つかっているかどうか
		public int state_;
		public bool new_;
		
		//------------------------------------------------------------------------------
		
		public CareerData(string src)
		{
			Load(src);
		}
		
		public override void NewGame()
		{
			new_ = false;
			// Forcing unfound first means an init-found career goes through the unfound-to-found
			// transition below, so it starts with new_ set to true.
			ChangeState(STATE_UNFINDED);
			
			//最初から見えているものは見えている状態にします。
			if(this.Check(FLAG_INIT_FIND))
			{
				ChangeState(STATE_FINDED);
			}
		}
		
		//------------------------------------------------------------------------------
		
		public void Load(string src)
		{
			// The shared AppData is cached on the first load, and GetSKill relies on it being set.
			if(apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			
			int i = 0;
			// Columns must appear in exactly this order. A line with fewer than eleven columns
			// throws once the index passes the end of the array.
			string[] array = StringUtil.Split(src, "\t");
			
			id_ = JInteger.ParseInt(array[i++]);
			//ミッション名
			name_ = array[i++];
			//呼ばれ方
			call_ = array[i++];
			//スキル値
			body_ = Util.GetIntArray(array[i++]);
			cap_ = Util.GetIntArray(array[i++]);
			money_ = JInteger.ParseInt(array[i++]);
			//獲得ポイント
			point_ = JInteger.ParseInt(array[i++]);
			//スキルの番号
			skill_ = JInteger.ParseInt(array[i++]);
			//箇条書きスキル情報
			aub_ = JInteger.ParseInt(array[i++]);
			
			//説明
			explain_ = array[i++];
			base.flag_ = JInteger.ParseInt(array[i++]);
		}
		
		public void ChangeState(int state)
		{
			if(state_ == STATE_UNFINDED && state == STATE_FINDED)
			{
				new_ = true;
			}
			
			state_ = state;
		}

		public SkillData GetSKill()
		{
			return apdat_.skillData_[skill_];
		}
		
		//------------------------------------------------------------------------------
		
		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteShort(os, (short)state_);
			StreamUtil.WriteBoolean(os, new_);
		}
		
		public override void Deserialize(InputStream var_is)
		{
			state_ = StreamUtil.ReadShort(var_is);
			new_ = StreamUtil.ReadBoolean(var_is);
		}

	}
}
