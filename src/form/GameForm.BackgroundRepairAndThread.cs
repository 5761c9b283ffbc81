/*
 * Catches the garage up on mechanic work done while the game was away, turns pending notification
 * values into billing apply tasks, and runs one background connection job on its own thread.
 * BackgroundRepair measures elapsed time from a saved timestamp and rewrites that timestamp on
 * every call, so each stretch of time is counted once. The worker thread reports its outcome
 * through thState_ and thExp_, which ThreadStart resets before it launches Run.
 */
using kairo;
using kairo.common;
using kairo.unity.form;
using kairo.unity.system;

namespace form
{

public partial class GameForm : MyFormBase, java.lang.JRunnable
{
	void BackgroundRepair() {
		// A zero timestamp gives no reference point, so the call only records the current time at
		// the end.
		if(apdat_.save_.lngs[game.SaveInfo.IL_BK_MEC_COUNT_TIME] > 0) {
			long time = main.AppData.GetTimeMillis()-apdat_.save_.lngs[game.SaveInfo.IL_BK_MEC_COUNT_TIME];
			if(time > 0) {
				// 壊れている車を選定する
				System.Collections.Generic.List<game.Car> leftCars = new System.Collections.Generic.List<game.Car>();
				foreach(game.Car car in apdat_.garage_) {
					if(car.state_==game.Car.ST_NOWORK || car.state_==game.Car.ST_DEL) {
						if(car.durability_ < car.GetSpeck(game.Car.SP_MAX_DURABILITY)) {
							leftCars.Add(car);
						}
					}
				}
				// 各グループに効率良く割り振り
				long[] mecTime = new long[apdat_.groups_.Length];
				for(int i=0; i<mecTime.Length; i++) {
					game.Group grp = apdat_.groups_[i];
					if(grp.GetMemberNum()<=0) continue;
					long remainTime = grp.GetMecWorkRemainTime();
					// When the group's current job completes, its spare time is the elapsed time
					// minus what that job still needed, floored at zero. A group that could not
					// finish keeps its car out of the pool.
					bool result = ProgressGroupWork(grp, false);
					if(result) mecTime[i] = main.AppData.ClampMin(time-remainTime,0);
					else if(grp.mecWork_==1 || grp.mecWork_==7 || grp.mecWork_==game.Group.MW_REPAIR) leftCars.Remove(grp.car_);
				}
				// 壊れている車のリストから修理時間が少なくなるように修理
				System.Collections.Generic.List<game.Car> repairedCars = new System.Collections.Generic.List<game.Car>();
				// j is shared across groups, so each group resumes the round-robin where the
				// previous group stopped. An empty pool runs no inner loop, so the modulo is never
				// taken by zero.
				int j = 0;
				for(int i=0; i<mecTime.Length; i++) {
					if(mecTime[i]<=0) continue;
					game.Group grp = apdat_.groups_[i];
					for(int k=0; k<leftCars.Count; k++, j++) {
						game.Car car = leftCars[j%leftCars.Count];
						if(car.durability_ >= car.GetSpeck(game.Car.SP_MAX_DURABILITY)) continue;
						if(repairedCars.Contains(car)) continue;
						long nedTime = grp.GetRepairTime(car, car.GetSpeck(game.Car.SP_MAX_DURABILITY)-car.durability_);
						if(nedTime<=mecTime[i]) {
							// 修理できる
							car.durability_ = car.GetSpeck(game.Car.SP_MAX_DURABILITY);
							mecTime[i] -= nedTime;
						} else {
							// 修理できない
							car.Repair(mecTime[i]*(car.GetSpeck(game.Car.SP_MAX_DURABILITY)-car.durability_)/nedTime, false);
							if(!repairedCars.Contains(car)) {
								repairedCars.Add(car);
							}
							mecTime[i] = 0;
							break;
						}
					}
				}
				// 壊れていない車のリストを削除(修理中の車をダブって修理しないよう)
				for(int i=repairedCars.Count-1; i>=0; i--) {
					if(repairedCars[i].durability_ >= repairedCars[i].GetSpeck(game.Car.SP_MAX_DURABILITY)) {
						repairedCars.RemoveAt(i);
					}
				}
				// 壊れていない車の載っているグループを探す
				foreach(game.Group grp in apdat_.groups_) {
					if(repairedCars.Count<=0) break;
					// A group still holding a car that is now fully repaired is reset, and its
					// repair_ is cleared before the idle check below.
					if(grp.mecWork_==game.Group.MW_REPAIR && grp.car_!=null && grp.car_.durability_ >= grp.car_.GetSpeck(game.Car.SP_MAX_DURABILITY)) {
						grp.ResetWork(true);
						grp.repair_ = null;
					}
					if(grp.mecWork_ == game.Group.MW_NONE) {
						// 休憩中のグループがあるとき交代させる
						for(int i=0; i<repairedCars.Count; i++) {
							game.Car car = repairedCars[i];
							int car_g = car.GetGroup();
							// A car goes only to the group it already belongs to, or to any group
							// if it has none (-1). Each idle group takes at most one car.
							if(car_g!=-1 && car_g!=grp.id_) continue;
							grp.SetCar(car);
							grp.SetMechanicWork(game.Group.MW_REPAIR,0,true);
							apdat_.ResetRoomObjects(grp.id_);
							repairedCars.RemoveAt(i);
							break;
						}
					}
				}
			}
		}
		apdat_.save_.lngs[game.SaveInfo.IL_BK_MEC_COUNT_TIME] = main.AppData.GetTimeMillis();
	}

	public void UpdateNotifyValue() {
		bool nflag = false;
		system.notification.MyNotify notify = system.notification.MyNotify.GetInstance();
		// Walking down from the last index lets each value be removed by index without shifting
		// the ones not yet visited. Every value is removed whether or not it matched.
		for(int i=notify.GetValuesNum()-1; i>=0; i--) {
			string obj = notify.GetValue(i);
			// メダルアイテム
			if(System.Text.RegularExpressions.Regex.IsMatch(obj,@"^medal_[0-9]+$")) {
				system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
				system.billing.ui.ApplyTask task = new system.billing.ui.ApplyTask(obj);
				if(task.Enable()) {
					billing.AddApplyTask(task,true);
					// Accepted medal ids build up as a comma-separated list, e.g.
					// "medal_3,medal_5".
					if(apdat_.save_.strs[game.SaveInfo.ISTR_NEED_APPLY_PURCHASES].Length>0){ apdat_.save_.strs[game.SaveInfo.ISTR_NEED_APPLY_PURCHASES] += ",";}
					apdat_.save_.strs[game.SaveInfo.ISTR_NEED_APPLY_PURCHASES] += obj;
					nflag = true;
				}
			} else {
				// イベントアイテム
				System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(obj,@"^evt_([0-9_]+)$");
				if(match.Success) {
					system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
					// Event ids become an "@"-prefixed comma list, e.g. evt_3_12 becomes "@3,12".
					system.billing.ui.ApplyTask task = new system.billing.ui.ApplyTask("@"+match.Groups[1].Value.Replace("_",","));
					if(task.Enable()) {
						billing.AddApplyTask(task,true);
						nflag = true;
					}
				}
			}
			notify.RemoveValues(new int[]{i});
		}
		if(nflag) {
			apdat_.SaveGame();
			system.billing.MyBilling.GetInstance().UpdateApplyTask(true);
		}
		if(apdat_.compensations_.Count>0) {
			apdat_.Push(new SubForm(159));		// 不正防止補填
		}
	}

	public void ThreadStart(int thMode) {
		SetSoftLabel(0,0,-1,-1);
		thExp_ = null;
		thMode_ = thMode;
		// thState_ is 1 while Run works, 2 after success and 3 after an exception, which is stored
		// in thExp_.
		thState_ = 1;
		th_ = new java.lang.JThread(this);
		th_.Start();
	}

	public void Run() {
		try {
			if(thMode_!=0) {
				KairoBase.ExecuteAsyncConnects();
			}
			if(thMode_==0) {
			} else if(thMode_==1) {
			} else if(thMode_==2) {
				// The argument stays true until one mode-2 run gets past this call, because the
				// flag is set right after it.
				apdat_.ConnectMatchRaceUpdate(!initialMatchUpdate_);

				initialMatchUpdate_ = true;
			}
			thState_ = 2;
		} catch(System.Exception e) {
			if(kairo.common.cfg.Config.DEBUG) kairo.unity.util.Log.Info(e);
			thExp_ = e;
			thState_ = 3;
		} finally {
			th_ = null;
		}
	}

	public bool isSharing() { return apdat_.IsContainsForm((int)game.FormConstants.SHARE_MENU_FORM); }
}

}
