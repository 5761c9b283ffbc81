/*
 * Tracks one job for a lab or training room. Init sets the kind and target, the AddWorkTask
 * methods queue task records, Start charges any level-up cost and sums their durations, and
 * EndWorkTask pops and applies the front task. Elapsed time is measured from startTime_ and capped
 * at totalTime_, and Stop returns the job to idle.
 */
using System;
using data;
using main;
using game.factory;
using Vector = java.util.Vector;

namespace game
{
	// 研究所(type 0: 技術を上げる, target_=その技術)か訓練室(type 1: メカニックの訓練)の作業、-1=空き
	// 作業タスクは{種類, 時間(ms), 技術id, 0, 0, 0, 0, 0, キャラid}、Startから順に進む(全体は時間の合計)
	public class LaboTask
	{
		public int type_ = -1;
		public DataPack target_;
		public Vector workTask_ = new Vector();
		public long startTime_;
		public long totalTime_;
		public game.map.Building building_;
		// 終わった訓練生の{キャラid, 訓練量}、全員終わったらまとめて表示
		private readonly System.Collections.Generic.List<int[]> trained_ = new System.Collections.Generic.List<int[]>();

		public long passageTime_
		{
			// Clamped to 0..totalTime_: with totalTime_ 5000 and 7000 ms since start it reads
			// 5000, and a clock earlier than startTime_ reads 0.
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
			// Tech id is -1 when there is no target tech, and EndWorkTask then skips the level-up.
			workTask_.AddElement(new int[] { 0, time, t == null ? -1 : t.id_, 0, 0, 0, 0, 0, -1 });
		}

		public void AddWorkTaskTraining(Character chara)
		{
			// building_ must be set before this call, and the time is read when the task is
			// queued, not at Start.
			int time = (int)building_.GetTrainingTime();
			workTask_.AddElement(new int[] { 1, time, -1, 0, 0, 0, 0, 0, chara.id_ });
		}

		// 技術の作業は開始時にレベルアップ費用をGPメダル(itemData_[200])で払う
		public void Start()
		{
			TechnologyData t = type_ == 0 && target_ != null ? target_.Get<TechnologyData>() : null;
			if (t != null && t.GetLevelUpCost() > 0)
			{
				Store.GetInstance().Sub(AppData.GetInstance().itemData_[200], t.GetLevelUpCost());
			}
			startTime_ = AppData.GetTimeMillis();
			// The total is recomputed from the queue, so tasks added after Start are not counted
			// until Start runs again.
			totalTime_ = 0;
			foreach (object o in workTask_)
			{
				totalTime_ += ((int[])o)[1];
			}
		}

		public long GetRemainingTime()
		{
			return type_ == -1 ? 0 : totalTime_ - passageTime_;
		}

		// 先頭の作業タスクを終える: 技術はレベル+1、訓練生は部屋の訓練量(値+環境ボーナス)を
		// 訓練結果画面で経験値として得る(最後の一人が終わったら表示)
		public void EndWorkTask()
		{
			if (workTask_.Size() == 0)
			{
				return;
			}
			int[] w = (int[])workTask_.ElementAt(0);
			workTask_.RemoveElementAt(0);
			AppData ap = AppData.GetInstance();
			if (w[0] == 0 && w[2] >= 0) {
				TechnologyData t = ap.technologyData_[w[2]];
				// A levelMax_ of 0 or less means the level has no cap.
				if (t.levelMax_ <= 0 || t.level_ < t.levelMax_)
				{
					t.level_++;
				}
			} else if (w[0] == 1 && w[8] >= 0) {
				// With no building the training amount is 0.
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
			// trained_ is not cleared, so pending results carry over to the next job.
			type_ = -1;
			target_ = null;
			workTask_.RemoveAllElements();
			totalTime_ = 0;
		}
	}
}
