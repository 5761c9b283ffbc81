/*
 * Holds a deferred result as lists of DataPacks and ints, and Execute applies it. data_[0] must be
 * the character and data_[1] the training or the skill. For training, args_ holds one status
 * increase per training status slot, with the reward as its last value. The lists are saved with
 * their counts written before each one.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// ある画面で決まり演出の終わりに反映する結果(それまではセーブに持つ):
	// 訓練(キャラ, 訓練; ステータス上昇, 報酬金)かスキルのレベルアップ(キャラ, スキル)
	public class ReserveTask
	{
		public enum Type { Training, SkillLvup }

		public Type type_;
		public List<DataPack> data_ = new List<DataPack>();
		public List<int> args_ = new List<int>();

		public ReserveTask(Type type, DataPack[] data)
		{
			type_ = type;
			if (data != null)
			{
				AddData(data);
			}
		}

		public void AddData(params DataPack[] data)
		{
			data_.AddRange(data);
		}

		public void AddArgs(params int[] args)
		{
			args_.AddRange(args);
		}

		public void Execute()
		{
			Character chara = data_.Count > 0 ? data_[0].Get<Character>() : null;
			if (chara == null)
			{
				return;
			}
			if (type_ == Type.Training) {
				// Only Count - 1 values are status deltas: args {3, 0, 2, 500} adds 3, 0 and 2 to
				// the first three statuses, as far as they exist, and pays 500.
				int n = chara.trainingStatus_ == null ? 0 : Math.Min(chara.trainingStatus_.Length, args_.Count - 1);
				for (int i = 0; i < n; i++) {
					chara.trainingStatus_[i] += args_[i];
					chara.status_[i] += args_[i];
				}
				TrainingData td = data_.Count > 1 ? data_[1].Get<TrainingData>() : null;
				if (td != null)
				{
					// Energy falls by the training's stamina, clamped between 0 and the
					// character's maximum.
					chara.energy_ = AppData.Clamp(chara.energy_ - td.stamina_, 0, chara.GetEnergyMax());
				}
				int reward = args_.Count > 0 ? args_[args_.Count - 1] : 0;
				if (reward > 0)
				{
					AppData.GetInstance().AddMoney(reward, true);
				}
			} else if (type_ == Type.SkillLvup && data_.Count > 1) {
				SkillData skill = data_[1].Get<SkillData>();
				// Skill ids beyond the character's level array are ignored.
				if (skill != null && skill.id_ < chara.skillLevels_.Length)
				{
					chara.skillLevels_[skill.id_]++;
				}
			}
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, (int)type_);
			StreamUtil.WriteInt(os, data_.Count);
			foreach (DataPack d in data_)
			{
				d.Serialize(os, true);
			}
			StreamUtil.WriteInt(os, args_.Count);
			foreach (int a in args_)
			{
				StreamUtil.WriteInt(os, a);
			}
		}

		public void Deserialize(InputStream s)
		{
			type_ = (Type)StreamUtil.ReadInt(s);
			data_.Clear();
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				DataPack d = new DataPack();
				d.Deserialize(s);
				data_.Add(d);
			}
			args_.Clear();
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				args_.Add(StreamUtil.ReadInt(s));
			}
		}
	}
}
