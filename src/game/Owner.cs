/*
 * Stores a team owner's look and career, plus a skill gauge that refills with wall-clock time.
 * There are two serialized forms: the full save form, and an upload form that leaves out the gauge
 * and its timestamp.
 */
using System;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// チームのオーナー: 性別, 頭, 経歴, 時間で溜まるスキルゲージ
	public class Owner
	{
		public const long SKILL_GAUGE_UNIT = 100;
		public const int SKILL_LEVEL_MAX = 3;
		public const long SKILL_GAUGE_TIME = 3L * 60 * 60 * 1000;

		public int gender_;
		public int head_;
		public int career_;
		public long skillGauge_;
		public long skillTime_;

		public Owner()
		{
		}

		public Owner(int gender, int head, int career)
		{
			gender_ = gender;
			head_ = head;
			career_ = career;
		}

		public CareerData GetCareer()
		{
			return AppData.GetInstance().careerData_[career_];
		}

		public int GetSkillLevel()
		{
			// A gauge of 250 gives level 2, and anything from 300 up stays at 3.
			return (int)Math.Min(skillGauge_ / SKILL_GAUGE_UNIT, SKILL_LEVEL_MAX);
		}

		public long GetSkillGaugeMax()
		{
			return SKILL_GAUGE_UNIT * SKILL_LEVEL_MAX;
		}

		public long GetSkillGaugeTime()
		{
			return SKILL_GAUGE_TIME;
		}

		// skillTime_から溜まった分をゲージに足し、端数は残す
		public void UpdateSkillGague()
		{
			long now = AppData.GetTimeMillis();
			// An unset, future or full timestamp only restarts the clock at now, so time spent
			// full or a clock set back is never credited.
			if (skillTime_ <= 0 || skillTime_ > now || skillGauge_ >= GetSkillGaugeMax()) {
				skillTime_ = now;
				return;
			}
			// The full gauge takes 10,800,000 ms for 300 points, so one point is 36,000 ms. After
			// 100,000 ms, 2 points are added and skillTime_ moves on 72,000 ms, so the 28,000 ms
			// remainder carries over.
			long per = GetSkillGaugeTime() / GetSkillGaugeMax();
			long add = (now - skillTime_) / per;
			if (add <= 0)
			{
				return;
			}
			skillGauge_ = Math.Min(skillGauge_ + add, GetSkillGaugeMax());
			skillTime_ += add * per;
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)gender_);
			StreamUtil.WriteInt(os, head_);
			StreamUtil.WriteInt(os, career_);
			StreamUtil.WriteLong(os, skillGauge_);
			StreamUtil.WriteLong(os, skillTime_);
		}

		public void Deserialize(InputStream stream)
		{
			gender_ = StreamUtil.ReadByte(stream);
			head_ = StreamUtil.ReadInt(stream);
			career_ = StreamUtil.ReadInt(stream);
			skillGauge_ = StreamUtil.ReadLong(stream);
			skillTime_ = StreamUtil.ReadLong(stream);
		}

		public void SerializeUpload(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)gender_);
			StreamUtil.WriteInt(os, head_);
			StreamUtil.WriteInt(os, career_);
		}

		public void DeserializeUpload(InputStream stream)
		{
			gender_ = StreamUtil.ReadByte(stream);
			head_ = StreamUtil.ReadInt(stream);
			career_ = StreamUtil.ReadInt(stream);
		}
	}
}
