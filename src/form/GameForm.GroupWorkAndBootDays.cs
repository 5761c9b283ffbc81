/*
 * UpdateBootDays measures elapsed calendar days against save timestamps to run daily refreshes and
 * sponsor payouts, while ProgressGroupWork advances a group's current job by wall-clock time.
 * ProgressGroupWork branches on mecWork_ and, in each timed branch, turns the milliseconds since
 * mecLastTime_ into progress, resets that timestamp and compares the stored mecProgress_ with a
 * per-job maximum. UpdateBootDays keeps its state in save slots: lngs[8] holds the last boot,
 * ints[76] and ints[77] hold the day counters, and lngs[17] holds the last sponsor settlement.
 */
using System;
using java;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.util;
using main;
using data;
using game;

namespace form
{

	public partial class GameForm : MyFormBase, java.lang.JRunnable {

		/// <summary>
		/// Returns true when the job has reached its maximum or has been cancelled for lack of a
		/// car. The complete flag decides whether a finished job is actually closed; without it the
		/// call only reports.
		/// </summary>
		private bool ProgressGroupWork(Group group, bool complete)
		{
			// A group without members reports true and its work is left untouched.
			if (group.GetMemberNum() == 0)
			{
				return true;
			}
			int mecWork_ = group.mecWork_;
			if (mecWork_ == 4)
			{
				CarData carData = apdat_.carData_[group.mecCar_];
				long timeMillis = AppData.GetTimeMillis();
				long num = timeMillis - group.mecLastTime_;
				// The timestamp is reset before progress is added, so the same interval is never
				// counted twice by a later call.
				group.mecLastTime_ = AppData.GetTimeMillis();
				float tuneProgress = group.GetTuneProgress(carData, group.mecCarTune_, num);
				if (tuneProgress > 0f)
				{
					// Progress is capped at the maximum; for example, with a maximum of 100, 95
					// plus 10 stores 100.
					group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + tuneProgress, (float)carData.GetTuneProgressMax(group.mecCarTune_));
				}
				if (group.mecProgress_ >= (float)carData.GetTuneProgressMax(group.mecCarTune_))
				{
					// With complete set, mecFrame_ rises by one per call and CompleteWork runs
					// only once it passes seb 15's frame count, so closing the job waits for that
					// animation.
					if (complete)
					{
						group.mecFrame_++;
						if (group.mecFrame_ > this.apdat_.resBody_.seb[15].GetMaxFrame())
						{
							group.CompleteWork();
						}
					}
					return true;
				}
				return false;
			}
			else if (mecWork_ == 2)
			{
				ItemData itemData = this.apdat_.itemData_[group.mecResearchItem_];
				long timeMillis = AppData.GetTimeMillis();
				long num = timeMillis - group.mecLastTime_;
				group.mecLastTime_ = AppData.GetTimeMillis();
				float researchProgress = group.GetResearchProgress(itemData, num);
				if (researchProgress > 0f)
				{
					group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + researchProgress, (float)itemData.GetResearchProgressMax());
				}
				if (group.mecProgress_ >= (float)itemData.GetResearchProgressMax())
				{
					if (complete)
					{
						group.mecFrame_++;
						if (group.mecFrame_ > this.apdat_.resBody_.seb[15].GetMaxFrame())
						{
							group.CompleteWork();
						}
					}
					return true;
				}
				return false;
			}
			else if (mecWork_ == 6)
			{
				// Analysis needs a car in state 4; otherwise the work is cancelled and true is
				// returned.
				if ((group.car_ == null) || (group.car_.state_ != 4))
				{
					group.CancelWork();
					return true;
				}
				Car car = group.car_;
				long timeMillis = AppData.GetTimeMillis();
				long num = timeMillis - group.mecLastTime_;
				group.mecLastTime_ = AppData.GetTimeMillis();
				float analysisProgress = group.GetAnalysisProgress(car, num);
				if (analysisProgress > 0f)
				{
					group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + analysisProgress, (float)car.GetAnalysisProgressMax());
				}
				if (group.mecProgress_ >= (float)car.GetAnalysisProgressMax())
				{
					if (complete)
					{
						// Analysis completes at once, with no frame countdown.
						group.CompleteWork();
					}
					return true;
				}
				return false;
			}
			else if (mecWork_ == 7)
			{
				DataPack mecData_ = group.mecData_;
				// is_exist_ ends true when the subject of the work can no longer be found, and the
				// work is then cancelled with a popup.
				bool is_exist_ = true;
				if (mecData_.type_ == 3)
				{
					// For data type 3, the subject counts as found only while the garage holds the
					// car and the group's car is present and in state 6.
					is_exist_ = !this.apdat_.garage_.Contains(mecData_.Get<Car>());
					if ((!is_exist_) && ((object)mecData_.Get<Car>() != (object)group.car_))
					{
						group.SetCar(mecData_.Get<Car>());
					}
					if ((group.car_ == null) || (group.car_.state_ != 6))
					{
						is_exist_ = true;
					}
				}
				else
				{
					Store instance = Store.GetInstance();
					if (mecData_.type_ == 9)
					{
						if (instance.Search(mecData_.Get<CarKit>()) != -1)
						{
							is_exist_ = false;
						}
					}
					else if (instance.Search(mecData_.data_) != -1)
					{
						is_exist_ = false;
					}
					for (int i = 0; i < this.apdat_.garage_.Count; i++)
					{
						for (int j = 0; j < this.apdat_.garage_[i].parts_.Length; j++)
						{
							// The match is by reference against every part of every garage car;
							// break leaves only the inner loop.
							if ((object)this.apdat_.garage_[i].parts_[j] == mecData_.data_)
							{
								is_exist_ = false;
								break;
							}
						}
					}
				}
				if (is_exist_)
				{
					this.apdat_.AddPopupMessage(0, LT("<co=60,100,200><0></co>の進化を中止しました", mecData_.GetName()));
					group.CancelWork();
					// This cancel returns false, unlike the cancels in the analysis and repair
					// branches.
					return false;
				}
				long timeMillis = AppData.GetTimeMillis();
				long num = timeMillis - group.mecLastTime_;
				// The evolution time serves as the progress maximum.
				long evolutionTime = this.apdat_.GetEvolutionTime(mecData_);
				group.mecLastTime_ = AppData.GetTimeMillis();
				float evolutionProgress = group.GetEvolutionProgress(mecData_, num);
				if (evolutionProgress > 0f)
				{
					group.mecProgress_ = AppData.ClampMax(group.mecProgress_ + evolutionProgress, (float)evolutionTime);
				}
				if (group.mecProgress_ >= (float)evolutionTime)
				{
					if (complete)
					{
						group.mecFrame_++;
						if (group.mecFrame_ > this.apdat_.resBody_.seb[15].GetMaxFrame())
						{
							group.CompleteWork();
						}
					}
					return true;
				}
				return false;
			}
			else
			{
				// A work type other than 2, 3, 4, 6 or 7 makes no progress and reports false.
				if (mecWork_ != 3)
				{
					return false;
				}
				Car car = group.car_;
				if (group.car_ == null)
				{
					group.CancelWork();
					return true;
				}
				if (group.GetMemberNum() == 0)
				{
					group.ResetWork(true);
					if ((object)group.repair_ == (object)group.car_)
					{
						group.repair_ = null;
					}
				}
				else
				{
					long timeMillis = AppData.GetTimeMillis();
					long num = timeMillis - group.mecLastTime_;
					group.mecLastTime_ = AppData.GetTimeMillis();
					float repairProgress = group.GetRepairProgress(car, num);
					// Repair progress goes straight into the car, and the job is done once
					// durability reaches GetSpeck(0, true, true).
					car.Repair(repairProgress, true);
					if ((double)car.durability_ >= (double)car.GetSpeck(0, true, true))
					{
						if (complete)
						{
							group.CompleteWork();
						}
						return true;
					}
					return false;
				}
			}
			return false;
		}

    /// <summary>
    /// Returns true only when a new day has begun since the last boot; the first call and any call
    /// before the next midnight return false.
    /// </summary>
    public bool UpdateBootDays()
    {
        // A value of -1 means no boot has been recorded, so now becomes the first boot and both
        // day counters start at 1.
        if (this.apdat_.save_.lngs[8] == -1L)
        {
            this.apdat_.save_.lngs[8] = AppData.GetTimeMillis();
            this.apdat_.save_.ints[76] = 1;
            this.apdat_.save_.ints[77] = 1;
            return false;
        }
        JTimeZone timeZone = JTimeZone.GetTimeZone(this.apdat_.sysSave_.strs[5]);
        JCalendar instance = JCalendar.GetInstance(timeZone);
        instance.SetTime(new JDate(this.apdat_.save_.lngs[8]));
        // Calendar fields follow java.util.Calendar numbering, so this moves to the following day
        // and zeroes the time, giving the midnight after the last boot.
        instance.Set(5, instance.Get(5) + 1);
        instance.Set(11, 0);
        instance.Set(12, 0);
        instance.Set(13, 0);
        instance.Set(14, 0);
        long time = instance.GetTime().GetTime();
        long timeMillis = AppData.GetTimeMillis();
        if (timeMillis < time)
        {
            return false;
        }
        long num = timeMillis - time;
        this.apdat_.save_.ints[76]++;
        // A boot within 24 hours of that midnight continues the streak in ints[77]. For example,
        // last boot Monday 23:00 and now Tuesday 10:00 gives 10 hours, so the streak grows;
        // Wednesday 10:00 gives 34 hours and resets it to 1.
        if (num < 86400000L)
        {
            this.apdat_.save_.ints[77]++;
        }
        else
        {
            this.apdat_.save_.ints[77] = 1;
        }
        this.apdat_.UpdateLimitedItems();
        this.apdat_.UpdateLimitedLottery();
        this.apdat_.UpdateLimitedEntry();
        int num4 = 0;
        // SubForm 125 is pushed once the streak reaches 2.
        if (this.apdat_.save_.ints[77] >= 2 || num4 > 0)
        {
            SubForm widget = new SubForm(125);
            base.Push(widget);
        }
        int[] array = SponsorData.SPONSOR_DAY;
        if (this.apdat_.save_.lngs[17] == 0L)
        {
            this.apdat_.save_.lngs[17] = timeMillis;
        }
        instance.SetTime(new JDate(this.apdat_.save_.lngs[17]));
        // Field 7 is the weekday, 1 to 7. The loop walks forward from the day after lngs[17],
        // wrapping 7 to 1, until a weekday in SPONSOR_DAY, counting days in num6; weekday 2 with
        // SPONSOR_DAY holding 5 gives 3. SPONSOR_DAY must hold a value from 1 to 7 for the loop to
        // end.
        int num5 = instance.Get(7);
        int num6 = 1;
        while (true)
        {
            num5++;
            if (num5 > 7)
            {
                num5 = 1;
            }
            bool flag = false;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == num5)
                {
                    flag = true;
                }
            }
            if (flag)
            {
                break;
            }
            num6++;
        }
        instance.Set(5, instance.Get(5) + num6);
        instance.Set(11, 0);
        instance.Set(12, 0);
        instance.Set(13, 0);
        instance.Set(14, 0);
        time = instance.GetTime().GetTime();
        // Once the midnight of that sponsor day has passed, contracted sponsors are settled and
        // lngs[17] moves to now even when there are none.
        if (time < timeMillis)
        {
            SponsorData[] contractSponsors = this.apdat_.GetContractSponsors();
            if (contractSponsors.Length > 0)
            {
                this.apdat_.ExecEvent(160, JString.ValueOf(contractSponsors.Length), null);
                Vector vector = new Vector();
                // Every sponsor, not only contracted ones, is checked for full satisfaction; the
                // event chosen depends on whether one, two, or three or more qualify.
                for (int j = 0; j < this.apdat_.sponsorData_.Length; j++)
                {
                    SponsorData sponsorData = this.apdat_.sponsorData_[j];
                    if (sponsorData.satisfaction_ >= sponsorData.GetSatisfactionMax())
                    {
                        vector.AddElement(sponsorData);
                    }
                }
                if (vector.Size() == 1)
                {
                    SponsorData sponsorData = (SponsorData)vector.FirstElement();
                    this.apdat_.ExecEvent(262, LT(sponsorData.name_) + "\t" + YEN((long)sponsorData.feeUp_), null);
                }
                else if (vector.Size() == 2)
                {
                    SponsorData sponsorData2 = (SponsorData)vector.ElementAt(0);
                    SponsorData sponsorData3 = (SponsorData)vector.ElementAt(1);
                    this.apdat_.ExecEvent(263, LT(sponsorData2.name_) + "\t" + LT(sponsorData3.name_) + "\t" + YEN((long)sponsorData2.feeUp_) + "\t" + YEN((long)sponsorData3.feeUp_), null);
                }
                else if (vector.Size() >= 3)
                {
                    this.apdat_.ExecEvent(345, string.Empty + vector.Size(), null);
                }
                SubForm widget2 = new SubForm(65);
                base.Push(widget2);
            }
            this.apdat_.save_.lngs[17] = timeMillis;
        }
        EntryData[] array2 = this.apdat_.entryData_;
        // Weather is re-rolled for each non-null entry once per new day.
        for (int k = 0; k < array2.Length; k++)
        {
            EntryData entryData = array2[k];
            if (entryData != null)
            {
                entryData.ResetWeather();
            }
        }
        this.apdat_.save_.lngs[8] = timeMillis;
        return true;
    }

}
}
