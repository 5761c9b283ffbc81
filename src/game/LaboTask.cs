using System;
using data;
using main;
using game.factory;
using Vector = java.util.Vector;

namespace game
{
	// The work of a laboratory (type 0: raising a technology, target_ = it) or a training room
	// (type 1: mechanics in training); -1 = idle. Each work task is
	// {kind, time (ms), technology id, 0, 0, 0, 0, 0, character id}; all run together from Start.
	public class LaboTask
	{
		public int type_ = -1;
		public DataPack target_;
		public Vector workTask_ = new Vector();
		public long startTime_;
		public long totalTime_;
		public game.map.Building building_;
		// {character id, training amount} of the trainees finished so far, shown together once all are done.
		private readonly System.Collections.Generic.List<int[]> trained_ = new System.Collections.Generic.List<int[]>();

		public long passageTime_
		{
			get { return type_ == -1 ? 0 : Math.Min(totalTime_, Math.Max(0, AppData.GetTimeMillis() - startTime_)); }
		}

		public static int GetWorkTimeTechnology(TechnologyData tech)
		{
			return (int)TimeManager.GetTime(TimeManager.Type.Research, tech.level_);
		}

		public void Init(int type, DataPack target)
		{
			type_ = type;
			target_ = target;
			workTask_.RemoveAllElements();
			totalTime_ = 0;
		}

		public void AddWorkTaskTechnology(int time)
		{
			TechnologyData t = target_ == null ? null : target_.Get<TechnologyData>();
			workTask_.AddElement(new int[] { 0, time, t == null ? -1 : t.id_, 0, 0, 0, 0, 0, -1 });
		}

		public void AddWorkTaskTraining(Character chara)
		{
			int time = (int)TimeManager.GetTime(TimeManager.Type.DevelopTraining, chara.level_);
			workTask_.AddElement(new int[] { 1, time, -1, 0, 0, 0, 0, 0, chara.id_ });
		}

		// A technology's work is paid on starting with its level-up cost in GP medals (itemData_[200]).
		public void Start()
		{
			TechnologyData t = type_ == 0 && target_ != null ? target_.Get<TechnologyData>() : null;
			if (t != null && t.GetLevelUpCost() > 0) Store.GetInstance().Sub(AppData.GetInstance().itemData_[200], t.GetLevelUpCost());
			startTime_ = AppData.GetTimeMillis();
			totalTime_ = 0;
			foreach (object o in workTask_) totalTime_ = Math.Max(totalTime_, ((int[])o)[1]);
		}

		public long GetRemainingTime()
		{
			return type_ == -1 ? 0 : totalTime_ - passageTime_;
		}

		// Finishes the first work task: the technology goes up a level; a trainee gets the room's training
		// amount (its value plus environment bonus) as experience through the training result screen,
		// shown when the last trainee is done.
		public void EndWorkTask()
		{
			if (workTask_.Size() == 0) return;
			int[] w = (int[])workTask_.ElementAt(0);
			workTask_.RemoveElementAt(0);
			AppData ap = AppData.GetInstance();
			if (w[0] == 0 && w[2] >= 0) {
				TechnologyData t = ap.technologyData_[w[2]];
				if (t.levelMax_ <= 0 || t.level_ < t.levelMax_) t.level_++;
			} else if (w[0] == 1 && w[8] >= 0) {
				trained_.Add(new int[] { w[8], building_ == null ? 0 : building_.GetValue(false) + building_.GetEnvironmentBonus() });
				if (workTask_.Size() == 0) {
					form.SubForm result = new form.SubForm(form.SubForm.TYPE_MEC_TRAINING_RESULT);
					result.qlist1_ = trained_.ToArray();
					trained_.Clear();
					form.FormManager.GetInstance().Push(result);
				}
			}
		}

		public void Stop()
		{
			type_ = -1;
			target_ = null;
			workTask_.RemoveAllElements();
			totalTime_ = 0;
		}
	}
}
