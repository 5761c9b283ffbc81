/*
 * Holds one upgrade-bonus type parsed from a tab-separated row, plus its per-level state. Call
 * Load, then NewGame, which sizes the arrays, rolls each level's kind and fills power_.
 * Deserialize then restores the rolls and flags, and value_ is the sum of power_ over the levels
 * that are switched on.
 */
using System;
using main;
using java.lang;
using java.io;
using kairo.unity.util;

namespace data
{
public class AubBonusData : BaseData
	{
		public const int ID_SPEED				= 0;
		public const int ID_ACCEL				= 1;
		public const int ID_CURVE				= 2;
		public const int ID_BOOST				= 3;
		public const int ID_AERO				= 4;
		public const int ID_SDASH				= 5;
		public const int ID_FACILITY			= 6;
		
		private static AppData apdat_;

		public string name_;
		public int icon_;
		public int levelMax_;
		public int valueMax_;
		public int[] distributed_;
		public string	explain_;
		
		public bool[] setup_;
		public int[] aubs_;
		public float[] power_;
		public float	value_;

		
		public AubBonusData(string src){
			Load(src);
		}
		
		public override void NewGame(){
			aubs_ = new int[levelMax_];
			setup_ = new bool[levelMax_];
			power_ = new float[levelMax_];
			// Seeding from id_ gives each type the same rolls in every game. Passing the returned
			// value back afterwards restores the prior random state for the rest of the game.
			long seedWork = Util.Randomize(id_);
			for(int i=0; i<aubs_.Length; i++){
				aubs_[i] = Util.RandomChoice(distributed_);
			}
			Util.Randomize(seedWork);
			
			int[] LEVEL_TOTAL = {
				35,
				65,
				85,
				100
			};
			
			float[] levelMaxValue = new float[LEVEL_TOTAL.Length];
			// This is the cumulative share of valueMax_ reached at the end of each band; with
			// valueMax_ 200 the band ends are 70, 130, 170 and 200.
			for(int i=0; i<levelMaxValue.Length; i++) levelMaxValue[i] = (float)valueMax_ * LEVEL_TOTAL[i] / 100f;
			
			int levelDiv = 4;
			float prev = 0;
			
			int pos = 0;
			for(int i=0;i<levelMaxValue.Length;i++){
				float min = i == 0 ? 0 : levelMaxValue[i-1];
				float max = levelMaxValue[i];
				
				for(int j=0; j<levelDiv; j++, pos++){
					// Each band is cut into four eased steps, and each entry stores only the gain
					// over the previous step. It adds 0.01 and truncates to one decimal, so a
					// float like 2.9999 becomes 3.0.
					float cur = kairo.unity.graph.Graph.Easing( min, max, levelDiv, j + 1,0);
					
					power_[pos] = (int)((cur-prev + 0.01f)*10)/10f;
					prev = cur;
				}
			}
			
			value_ = 0;
		}
		
		public void Load(string src){
			if( apdat_ == null ){
				apdat_ = AppData.GetInstance();
			}
			
			int ptr = 0;

			string[] tsv = StringUtil.Split(src,"\t");
			id_			= JInteger.ParseInt(tsv[ptr++]);
			name_		= tsv[ptr++];
			icon_		= JInteger.ParseInt(tsv[ptr++]);
			levelMax_	= JInteger.ParseInt(tsv[ptr++]);
			valueMax_	= JInteger.ParseInt(tsv[ptr++]);
			distributed_ = Util.GetIntArray(tsv[ptr++]);
			explain_	= tsv[ptr++];
			flag_		= JInteger.ParseInt(tsv[ptr++]);
		}
		
		public override void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, levelMax_);
			
			for(int i=0; i<aubs_.Length; i++){
				StreamUtil.WriteInt(stream, aubs_[i]);
				StreamUtil.WriteBoolean(stream, setup_[i]);
			}
		}
		
		public override void Deserialize(InputStream stream)
		{
			int size = StreamUtil.ReadInt(stream);
			
			for(int i=0; i<size; i++){
				int a = StreamUtil.ReadInt(stream);
				bool s = StreamUtil.ReadBoolean(stream);
				
				// Entries beyond the current array length are still read and then dropped, which
				// keeps the stream aligned.
				if( i < aubs_.Length ){
					aubs_[i] = a;
					setup_[i] = s;
				}
			}
			
			UpdateValue();
		}
		
		public float GetValue(){
			return value_;
		}
		
		private void UpdateValue(){
			value_ = 0;
			for(int i=0; i<setup_.Length; i++){
				if( setup_[i] ){
					value_ += power_[i];
				}
			}
		}
		
		public void SetAub(int index, bool on){
			setup_[index] = on;
			UpdateValue();
		}
	}
}
