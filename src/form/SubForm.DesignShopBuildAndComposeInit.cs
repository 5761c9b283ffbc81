/*
 * Set-up for the SubForm screen types whose update handlers run each frame: each method fills the
 * fields its update reads. Design set-up starts the car if needed and turns the character's stats,
 * placement, skill and model buildings into the point total list1_[2]. Other methods build the
 * staff picker, garage tables, lottery loader, shop lists, build menu, part equip list and compose
 * screens.
 */
using System;
using System.Collections.Generic;
using kairo.unity;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.system.lineup.ui;
using game;
using game.ui;
using game.map;
using data;
using kairo.unity.util;

namespace form
{

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Charges and starts the development car when there is none yet. It then sets up the
		/// arrays TYPE_DESIGN_Update animates, works out the point total and plays one of three
		/// intro events, picked at random.
		/// </summary>
		void TYPE_DESIGN_Init()
		{
			if (car_==null)
			{
				long manHour = apdat_.GetDevelopCarCost(data_, drive_.id_);
				// The cost is reported and deducted only when positive; a kit used to build the
				// car is removed from the store.
				if (manHour > 0) {
					apdat_.AddReport (1, 4, manHour);
					apdat_.SubMoney (manHour, true);
				}
				car_=apdat_.StartDevelopCar(group_.id_, carData_.id_, drive_.id_, kit_);
				if (kit_ != null)
				{
					Store store = Store.GetInstance();
					store.Sub(kit_);
				}
			}
			int[] devPhase=group_.phaseLog_[GetDevCarPhase()];
			main.Util.ArrayShift(devPhase, true, chara_.id_);
			//0:予想収益
			//6:fuelコスト
			//7:patsコスト
			//8:勝率予想
			//9:経験値予想
			//10:負荷予想
			list1_=new int[20];
			//4:性能アップ予想
			//0:人材能力値
			list2_=new int[3];
			//ローカル変数初期化
			qlist1_ = new int[28][];
			// Each of the 28 rows holds {count, animation frame} for the update's landing tokens.
			for (int i = 0; i < qlist1_.Length; i++) {
				qlist1_ [i] = new int[2];
			}
			ary1_=new java.util.Vector();
			ary2_=new java.util.Vector();
			//初期化処理
			list1_[ 0]=0;//0:予想収益
			list1_[ 1]=0;
			list1_[ 2]=0;//2:獲得技術点
			list1_[ 3]=0;
			list1_[ 4]=0;//4:性能アップ予想
			list1_[ 5]=0;
			list1_[ 6]=0;
			list1_[ 7]=0;
			list1_[17]=0;//17:技術点獲得担当者の技術値
			data.SkillData.Script scriptId=data.SkillData.Script.None;
			if (type_==100) {
				scriptId = data.SkillData.Script.Design;
			}
			if (type_==102) {
				scriptId = data.SkillData.Script.Experimenter;
			}
			if (type_==104) {
				scriptId = data.SkillData.Script.TestDriver;
			}
			// A nonzero list1_[17] turns on the skill roll in TYPE_DESIGN_Update.
			if (scriptId!=data.SkillData.Script.None) {
				list1_ [17] = chara_.GetSkillValue (scriptId, true);
			}

			/*****************次期レースまでの発展体制*************/
			int managementPoint=0;
			int phaseIdx = GetDevCarPhase();
			// PHASE_STATUS holds (status id, percent) pairs for the phase. For example, status 80
			// at 50% adds 40.
			for (int p=Group.PHASE_STATUS[phaseIdx].Length/2, i = 0; i < p; i++) {
				int st=Group.PHASE_STATUS [phaseIdx] [i*2+0];
				int f=Group.PHASE_STATUS [phaseIdx] [i*2+1];
				managementPoint += chara_.GetStatus (st)*f/100;
			}
			//3.テンションボーナス（合計値に対して％アップ）
			managementPoint+=managementPoint*data.Character.TENSIONVALUES[chara_.tension_]/100;
			//担当者状態
			//0.会社にいない
			//1.テスト担当
			//2.開発主任
			//3.先行開発
			int deployState=0;
			// Later checks override earlier ones. The character in slot 1 only gives 1, in both
			// slots gives 2, in slot 2 only gives 3, and in neither gives 0, which leaves the
			// points unchanged.
			if (devPhase[1]==chara_.id_) {//部長or先行開発or評価者
				deployState=1;
			}
			if (devPhase[1]==chara_.id_ && devPhase[2]==chara_.id_) {//部長and評価者
				deployState=2;
			}
			if (devPhase[1]!=chara_.id_ && devPhase[2]==chara_.id_) {//評価者
				deployState=3;
			}
			if (deployState==1) {
				// The second roll happens only when the first fails. For example, 200 points in
				// state 1 become 240, 100 or 160.
				if (main.Util.Random(2) == 0) {
					managementPoint=managementPoint*120/100;
				} else if (main.Util.Random(6) == 0) {
					managementPoint=managementPoint*50/100;
				} else {
					managementPoint=managementPoint*80/100;
				}
			} else if (deployState==2) {
				if (main.Util.Random(2) == 0) {
					managementPoint=managementPoint*70/100;
				} else if (main.Util.Random(6) == 0) {
					managementPoint=managementPoint*100/100;
				} else {
					managementPoint=managementPoint*50/100;
				}
			} else if (deployState==3) {
				if (main.Util.Random(2) == 0) {
					managementPoint=managementPoint*120/100;
				} else if (main.Util.Random(6) == 0) {
					managementPoint=managementPoint*150/100;
				} else {
					managementPoint=managementPoint*130/100;
				}
			}
			//合計値に対して％アップ
			managementPoint += managementPoint * chara_.GetSkillValue(car_.GetData(), false)/100;
			data.ChipModel model=null;
			if (type_==100) {//設計
				model = apdat_.chipModels_ [225];
			}
			if (type_==102) {//実験
				model = apdat_.chipModels_ [226];
			}
			if (type_==104) {//完成度
				model = apdat_.chipModels_ [227];
			}
			int[] modelPowers = new int[apdat_.mapFactory_.modelBuildings_ [model.id_].Count];
			for (int i = 0; i < modelPowers.Length; i++) {
				modelPowers [i] = apdat_.mapFactory_.modelBuildings_ [model.id_] [i].GetValue (true, -1);
			}
			// The comparator returns -1 when x is larger and 0 otherwise; the halving weights
			// below expect the strongest building first.
			ArrayUtil.Sort<int>(modelPowers, (int x, int y) => {
				int result = 0;
				if (x > y) {
					result = -1;
				}
				return result;
			}, null);
			int techniquePoint = 0;
			int rate = 100;
			// Each building counts for half as much as the one before. For example, powers 40, 30
			// and 20 give 40 + 15 + 5 = 60, and 300 is added.
			for (int i = 0; i < modelPowers.Length; i++) {
				techniquePoint += modelPowers [i] * rate / 100;
				rate = rate / 2;
			}
			//計算した点を加算
			managementPoint+= techniquePoint*5;
			list1_[2]=managementPoint;
			int movie = 0;
			movie = main.Util.Random(3);
			// The character id is stored in save ints[8] before the intro event runs.
			apdat_.save_.ints[8] = chara_.id_;
			if (type_==100) {
				//設計
				apdat_.ExecEvent(300 + movie, car_.GetData ().name_ + "\t" + apdat_.driveData_ [car_.drive_].name_);
			} else if (type_ == 102) {
				//実験
				apdat_.ExecEvent(303 + movie, car_.GetData ().name_ + "\t" + apdat_.driveData_ [car_.drive_].name_);
			} else if (type_ == 104) {
				//完成度
				apdat_.ExecEvent(306 + movie, car_.GetData ().name_ + "\t" + apdat_.driveData_ [car_.drive_].name_);
			}
			// TYPE_DESIGN_Update counts this up to 0 before running any ticks.
			frame_ = -4;
		}
		/// <summary>
		/// Plays the picker's intro event and lists the driver, if one is set, followed by the
		/// mechanics. It then starts on the staff member with the highest phase score; ties keep
		/// the earlier entry.
		/// </summary>
		void TYPE_DESIGNER_SELECT_Init()
		{
			if (type_ == TYPE_DESIGNER_SELECT)
			{
				apdat_.ExecEvent(297);
			}
			else if (type_ == 101)
			{
				apdat_.ExecEvent(298);
			}
			else if (type_ == 103)
			{
				apdat_.ExecEvent(299);
			}

			java.util.Vector vector=new java.util.Vector();
			if (group_.driver_!=-1) {
				vector.Add(new java.lang.JInteger(group_.driver_));
			}
			for (int i = 0; i < group_.mechanic_.Size(); i++) {
				vector.Add(group_.mechanic_.ElementAt(i));
			}
			list1_=main.Util.IntegerVectorToIntAry(vector);
			//表示順に合わせて担当者状態をチェック
			int[] points = new int[list1_.Length];
			int phaseIdx = GetDevCarPhase();
			for (int j = 0; j < points.Length; j++) {
				data.Character character = apdat_.characters_ [list1_ [j]];
				for (int p=Group.PHASE_STATUS[phaseIdx].Length/2, i=0; i < p; i++) {
					int st = Group.PHASE_STATUS [phaseIdx] [i*2+0];
					int f = Group.PHASE_STATUS [phaseIdx] [i*2+1];
					points[j]+=character.GetStatus(st)*f/100;
				}
			}
			int max = -1;
			for (int i = 0; i < points.Length; i++) {
				if (max < points [i]) {
					max = points [i];
					page_ = i;
				}
			}
		}
		/// <summary>
		/// Builds page 0 as garage indices plus a trailing -1 add slot, kit page 1 from
		/// dataTable_[0] and parts page 2 from dataTable_[1]. It also sets up the popup menu and
		/// the tab swipe box.
		/// </summary>
		void TYPE_GARAGE_LIST_Init()
		{
			/*****************研究所リスト取得*************/
			java.util.Vector vector=new java.util.Vector();
			for (int i=0; i < apdat_.garage_.Count; i++) {
				vector.Add(new java.lang.JInteger(i));
			}
			vector.Add(new java.lang.JInteger(-1));
			list1_=apdat_.IntegerVectorToIntAry(vector);
			//倉庫のアイテムを取得
			//並べ替えの実行
			store_.Sort();
			dataTable_ = new List<DataTable>();
			dataTable_.Add(new DataTable(0, null));
			dataTable_.Add(new DataTable(1, null));
			Store store=Store.GetInstance();
			for (int i=0; i < store.kits_.Count; i++) {
				DataPack pack=store.kits_ [i];
				if (pack.type_==9) {
					CarKit carKit=pack.Get<CarKit>();
					bool add=false;
					for (int j = 0; j < dataTable_[0].List.Count; j++) {
						CarKit carKit1 = dataTable_ [0].List [j].Get<CarKit> ();
						// Kits counted as equal by EqualsKit share one row. opt_[0] counts them,
						// and the kit with the highest exp_ is the one shown.
						if (EqualsKit(carKit, carKit1)) {
							if (carKit.exp_ > carKit1.exp_) {
								dataTable_ [0].List [j].data_ = carKit;
							}
							dataTable_ [0].List [j].opt_ [0] += 1;
							add = true;
							break;
						}
					}
					if (!add) {
						dataTable_[0].List.Add(new DataPack(pack.Get<CarKit>()).SetOption(1));
					}
				}
			}
			for (int i = 0; i < apdat_.garage_.Count; i++) {
				Car car = apdat_.garage_ [i];
				for (int j = 0; j < car.parts_.Length; j++) {
					if (car.parts_ [j] != null) {
						dataTable_ [1].List.Add (new DataPack (car.parts_ [j]));
					}
				}
			}
			for (int i = 0; i < store.stock_.Count; i++) {
				DataPack pack = store.stock_ [i];
				if (pack.type_ == 1) {
					dataTable_ [1].List.Add (new DataPack(pack.Get<Parts>()));
				}
			}
			/*****************ポップアップメニュータイプ追加*************/
			popupPanel_ = new PopupPanel();
			popupPanel_.Open(view_.GetGameWidth() / 2, view_.GetGameHeight() - 3, false);
			popupPanel_.Add(PopupPanel.PopupType.Paint);
			//チューンアップキットを所持している場合
			if (apdat_.Check(0x2000)) {
				popupPanel_.Add(PopupPanel.PopupType.Tune);
			}
			//エボキットを所持している場合
			if (apdat_.Check(0x40000)) {
				popupPanel_.Add(PopupPanel.PopupType.Evolution);
			}
			popupPanel_.Add(PopupPanel.PopupType.Lock);
			/*****************スワイプボックス初期化*************/
			swipeBox_ = new SwipeBox();
			swipeBox_.Init(TYPE_TRAINING, 16, 3, 5, true);
			swipeBox_.singleTouch_ = true;
			swipeBox_.focusLight_ = false;
			swipeBox_.focusScale_ = false;
			swipeBox_.SetSpace(0, 30, 0, 0);
			swipeBox_.SetItemSpace(0, 30, 0, 0);
			// The focused tab is marked and bobs by 2 or 1 pixel depending on frame2_; each index
			// draws its own icon.
			swipeBox_.SetRender(delegate (Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item) {
				int realX = x + item.Width / 2 - 8;
				int realY = y + item.Height / 2 - 8;
				bool focus = item.Index == page_;
				if (focus) {
					apdat_.resCom_.DrawSebAnchor(g, realX + 8, realY - 2, 112, focus ? 1 : 0, 2);
				}
				int realX2 = realX;
				int realY2 = realY;
				if (focus) {
					if (frame2_ == 1) {
						realY2 -= 2;
					}
					if (frame2_ == 2) {
						realY2--;
					}
				}
				if (item.Index == 0) {
					apdat_.resCom_.DrawSeb (g, realX2 + 1, realY2 + 1, 8, 20);
				}
				else if (item.Index == 1) {
					apdat_.resCom_.DrawSeb (g, realX2 + 1, realY2 + 1, 8, 64);
				}
				else {
					apdat_.resCom_.DrawSeb (g, realX2 + 1, realY2 + 1, 8, 23);
				}
			});
		}
		/// <summary>
		/// The lottery resources are loaded only once, into apdat_.resLottery_, and are then
		/// reused. The thread started here is what TYPE_LOTTERY_Update waits on through thState_.
		/// </summary>
		void TYPE_LOTTERY_Init()
		{
			lotMan_ = new LotteryManager ();
			//リソース読み込み
			if (apdat_.resLottery_==null) {
				apdat_.resLottery_=new ResourceManager();
				apdat_.resLottery_.Load(RecordStore.ReadRecord(1, 24), 3);
			}
			//データ通信開始
			ThreadStart (10);
		}
		void TYPE_FRIEND_INVITE_Init()
		{
			//Driverを取得
			chara_ = apdat_.characters_ [0];
		}
		/// <summary>
		/// Builds dataList_ for the shop type: the pawn shop from owned stock, the others from the
		/// shop stock. It then filters by arg1_, builds the tables, sets up the clerk and events,
		/// and scrolls to a given item.
		/// </summary>
		void TYPE_CAR_SHOP_Init()
		{
			int storeCategory = 0;
			if (type_ == TYPE_ITEM_SHOP)
			{
				storeCategory = 1;
			}
			if (type_ == TYPE_TREASURE_SHOP)
			{
				storeCategory = 2;
			}
			//新規入荷フラグの取得
			bool newArrival;
			dataList_=new List<DataPack>();
			//質屋画面ならパックを回収する
			if (type_ == TYPE_PAWN_SHOP)
			{
				DataPack[] items = new DataPack[apdat_.itemData_.Length];
				List<int> dataSortList = new List<int>();
				//所有物リストを参照して購入されているアイテム、パーツをリストを絞り込む
				List<DataPack> stocklist = apdat_.store_.GetStocks();
				for (int i = 0; i < stocklist.Count; i++)
				{
					DataPack pack = stocklist[i];
					//アイテムなら
					if (pack.type_ == 4)
					{
						// Items with the same id share one row, whose num_ counts them; parts and
						// kits each get their own row.
						ItemData data = pack.Get<ItemData>();
						//箱の中身を探す
						if (items[data.id_] != null)
						{
							items[data.id_].num_++;
							continue;
						}
						items[data.id_] = new DataPack(pack);
						dataList_.Add(items[data.id_]);
						// Sort keys: items use sort_ and parts and kits 1000 + sort_, and new
						// entries lose 100000 so they come first. For example, a new item with
						// sort 5 gets -99995 and a part with sort 3 gets 1003.
						dataSortList.Add(0 + data.sort_ - (data.new_ ? 100000 : 0));
					}
					else if (pack.type_ == 1)
					{
						//パーツなら
						PartsData data = pack.Get<Parts>().GetData();
						dataList_.Add(new DataPack(pack.Get<Parts>()));
						dataSortList.Add(1000 + data.sort_ - (data.new_ ? 100000 : 0));
					}
					else if (pack.type_ == 9)
					{
						//車両なら
						CarData data = pack.Get<CarKit>().GetData();
						dataList_.Add(new DataPack(pack.Get<CarKit>()));
						dataSortList.Add(1000 + data.sort_ - (data.new_ ? 100000 : 0));
					}
				}
				//並べ替える
				for (int j = 0; j < dataList_.Count - 1; j++)
				{
					for (int k = dataList_.Count - 1; k > j; k--)
					{
						if (dataSortList[k-1]> dataSortList[k]) {
							int temp=dataSortList[k];
							dataSortList[k]=dataSortList[k - 1];
							dataSortList[k-1]=temp;
							DataPack temp2=dataList_[k];
							dataList_[k]=dataList_[k - 1];
							dataList_[k-1]=temp2;
						}
					}
				}
			}
			else
			{
				apdat_.GetShopItems(storeCategory, out newArrival, dataList_);
			}
			//アイテム屋、車両屋なら＋ボタン用のダミーデータを先頭に付加する
			if (type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP)
			{
				dataList_.Insert(0, new DataPack(0));
			}
			//宝箱屋はカテゴリを絞り込む
			List<DataPack> finalList = new List<DataPack>();
			if (type_ == TYPE_TREASURE_SHOP && arg1_ == 1) {
				foreach (DataPack pack in dataList_) {
					if (pack != null && pack.type_ == 4 && pack.Get<ItemData> ().category_ == 3) {
						finalList.Add (pack);
					}
				}
			}
			//アイテム屋はアイテム分類ID一致で絞込み
			if (type_ == TYPE_ITEM_SHOP && arg1_ != 0) {
				foreach (DataPack pack in dataList_) {
					if (pack != null && pack.type_ == 4) {
						ItemData data = pack.Get<ItemData>();
						if (arg1_ == 1 && data.category_ == 6 || arg1_ == 2 && data.category_ == 7 || arg1_ == 3 && data.category_ == 15) {
							finalList.Add (pack);
						}
					}
				}
			}
			// An empty filter result keeps the full list instead of showing nothing.
			if (finalList.Count > 0) {
				dataList_ = finalList;
			}
			//ソート表示データを作成
			dataTable_ = MakeDataTable(dataList_);
			MakeDataTableSwipe();
			//補充できない商品は開いた時に外す
			switch1_ = true;
			//スワイプボックス用の最大件数
			scrollMax_ = 6;
			if (type_ == TYPE_TREASURE_SHOP) {
				scrollMax_ = 7;
			}
			//キャラクタ、原画はお店の定義
			if (type_ == TYPE_CAR_SHOP) {
				chara_ = apdat_.characters_ [6];
				//店番＋イベント状態チェック用の条件追加
				list5_ = SHOPEVENTTABLE [0];
			}
			if (type_ == TYPE_ITEM_SHOP) {
				chara_ = apdat_.characters_ [7];
				//店番＋イベント状態チェック用の条件追加
				list5_ = SHOPEVENTTABLE [1];
			}
			if (type_ == TYPE_TREASURE_SHOP) {
				chara_ = apdat_.characters_ [8];
				//店番＋イベント状態チェック用の条件追加
				list5_ = SHOPEVENTTABLE [2];
			}
			//質屋なら
			if (type_ == TYPE_PAWN_SHOP) {
				//店番＋イベント状態チェック用の条件追加
				list5_ = new int[SHOPEVENTTABLE [0].Length];
				// The pawn shop has no event table of its own: all slots are -1 except 1 and 3,
				// which depend on the clerk's character id, 6 or 7.
				main.Util.ArrayInit(list5_, -1);
				if (chara_.id_ == 6) {
					list5_[1]=282;
					list5_[3]=283;
				} else if (chara_.id_ == 7) {
					list5_ [1] = 289;
					list5_ [3] = 290;
				}
			}
			//初回に発動するイベントがあれば、発動する
			if (list5_[0]!=-1 && !apdat_.CheckAlreadyEvent(list5_[0])) {
				apdat_.ExecEvent(list5_[0]);
			//２回目に発動するイベントがあれば、発動する
			} else if (list5_[1]!=-1 && arg1_==0) {
				apdat_.ExecEvent(list5_[1]);
			}
			//宝箱マップから移動した場合
			if (itemData_!=null) {
				List<DataPack> dataPacks=dataTable_ [page_].List;
				for (int i = 0; i < dataPacks.Count; i++) {
					if (dataPacks [i]!=null && dataPacks [i].type_==4 && dataPacks [i].Get<ItemData>() == itemData_) {
						select_ = i;
						// Keeps the item on screen without scrolling past the end. For example, 10
						// rows, scrollMax_ 6 and i 8 give min(8, 4) = 4.
						scrollValue_ =main.AppData.ClampMax (i, main.AppData.ClampMin(dataPacks.Count - scrollMax_, 0));
						break;
					}
				}
			}
		}
		void TYPE_GIFT_Init()
		{
			//ResourceManagerを生成
			this.resEvents_=new ResourceManager[6];
			this.eventIds_=new int[]{2};
			this.SetEvent(0);
			this.jingle_=5;
			//賄賂ギフトの場合
			if (type_==TYPE_WAIRO_GIFT) {
				chara_ = apdat_.characters_ [8];
			}
			//スポンサー報酬の場合
			if (type_==TYPE_SPONSOR_REWARDS) {
				chara_ = apdat_.characters_ [sponsor_.character_];
			}
		}
		/// <summary>
		/// Groups discovered chip models that carry flag 128 into three category lists ordered by
		/// sort_. It then builds buildList_ rows of {stock, model index}, with marker rows -1, and
		/// -2 when flag 64 is set, placed among category 0.
		/// </summary>
		void TYPE_BUILD_Init()
		{
			java.util.Vector[] tempList=new java.util.Vector[3];
			for (int i = 0; i < tempList.Length; i++) {
				tempList[i]=new java.util.Vector();
			}
			for (int i = 0; i < apdat_.chipModels_.Length; i++) {
				//未発掘は非表示
				if (apdat_.chipModels_ [i] == null || apdat_.chipModels_ [i].state_!=1) {
					continue;
				}
				ChipModel model=apdat_.chipModels_ [i];
				//建築物以外は非表示
				if (model.Check(128)==false) {
					continue;
				}
				// Negative categories are counted as category 0.
				int category=main.AppData.ClampMin(model.category_, 0);
				tempList [category].AddElement (new java.lang.JInteger (i));
			}
			for (int i = 0; i < tempList.Length; i++) {
				java.util.Vector vector=tempList[i];
				for (int j = 0; j < vector.Size() - 1; j++) {
					for (int k = vector.Size() - 1; k > j; k--) {
						if (apdat_.chipModels_ [((java.lang.JInteger)vector.ElementAt(k - 1)).IntValue()].sort_ > apdat_.chipModels_ [((java.lang.JInteger)vector.ElementAt(k)).IntValue()].sort_) {
							java.lang.JInteger temp=(java.lang.JInteger)vector.ElementAt(k);
							vector.SetElementAt(vector.ElementAt(k - 1), k);
							vector.SetElementAt(temp, k - 1);
						}
					}
				}
			}
			//グラフィック研究所の追加ボタンはアンロックがチェックされた後に表示
			bool gr=apdat_.Check(64);
			buildList_=new int[3][][];
			for (int i = 0; i < tempList.Length; i++) {
				int offset=0;
				if (i==0) {
					if (gr) {
						offset=2;
					} else {
						offset=1;
					}
				}
				buildList_[i]=new int[tempList[i].Size() + offset][];
				for (int j = 0; j < tempList[i].Size(); j++) {
					
					int l = ((java.lang.JInteger)tempList [i].ElementAt (j)).IntValue ();
					buildList_[i][j + offset] = new int[]{ apdat_.chipModels_ [l].GetStockNum (), l
					};
				}
			}
			//設計研究所
			if (gr) {
				buildList_ [0][0] = buildList_ [0] [2];
				buildList_ [0][1] = new int[]{
					-1
				};
				buildList_ [0][2] = buildList_ [0] [3];
				buildList_ [0][3] = new int[]{
					-2
				};
			} else {
				buildList_ [0][0] = buildList_ [0] [1];
				buildList_ [0][1] = new int[]{
					-1
				};
			}
			buildCategory_ = 0;
		}
		void TYPE_STORE_Init()
		{
			ResetStoreWindow();
			if (type_==TYPE_STORE) {
				//ポップアップメニュータイプ追加
				popupPanel_=new PopupPanel();
				popupPanel_.Open(view_.GetGameWidth () / 2 - view_.GetGameWidth () / 3, view_.GetGameHeight () - 3, false);
				popupPanel_.Add(PopupPanel.PopupType.Store, PopupPanel.PopupType.Item, PopupPanel.PopupType.Parts, PopupPanel.PopupType.Kit);
			}
			if (type_==TYPE_STORE || type_==TYPE_EVOLUTION_SELECT) {
				MakeDataTableSwipe();
			}
			if (type_==TYPE_EVOLUTION_SELECT) {
				apdat_.ClearTouchGuide(22);
			}
		}
		void TYPE_UPGRADE_FINISH_Init()
		{
			//ResourceManagerを生成
			this.resEvents_=new ResourceManager[6];
			this.eventIds_=new int[]{2};
			this.SetEvent(0);
			this.jingle_=5;
		}
		/// <summary>
		/// Finds the chip model from the building or the map chip, and loads the image for an
		/// app-linked building. The speed-up popup is offered only for a flagged building that is
		/// neither constructing nor upgrading, and only once any linked image has been found.
		/// </summary>
		void TYPE_BUILD_INFO_Init()
		{
			//マップチップクリックがは対象の共通マップを取得
			if (building_!=null) {
				chipModel_=building_.model_;
			} else if (mapchip_!=null) {
				chipModel_ = mapchip_.GetModel ();
			}
			//アプリ連携データが存在するなら専用画像読み込み
			if (building_!=null && building_.model_.appliId_!=-1) {
				List<LineupData> lineups = LineupManager.GetInstance ().GetLineups();
				foreach (LineupData data in lineups) {
					if (data.GetGameId () == building_.model_.appliId_) {
						lineup_ = data;
						if (lineup_.GetImage ()==null) {
							lineup_.LoadImage ();
						}
						break;
					}
				}
			}
			//ポップアップメニュータイプ追加
			if (building_!=null && building_.Check(0x40000000) && building_.IsConstructing() == false && building_.isUpgrade_==false) {
				//専用画像の読み込みが完了しているなら建築物のガード
				if (building_.model_.appliId_ == -1 || lineup_ != null) {
					popupPanel_=new PopupPanel();
					popupPanel_.Open(view_.GetGameWidth () / 2, view_.GetGameHeight () - 3, false);
					popupPanel_.Add(PopupPanel.PopupType.SpeedUp);
				}
			}
		}
		//パーツ交換選択画面
		void TYPE_EQUIP_PARTS_Init()
		{
			//未装備フラグ
			bool noEquip=false;
			//スクローラに格納
			ary1_=new java.util.Vector();
			// A new part adds a leading null slot for unequipping plus the new part itself, and
			// starts the selection on the new part. When car_.state_ is 5 the list stops at these
			// two.
			if (parts_!=null) {
				//未装備枠
				ary1_.Add(null);
				//新規パーツ枠
				ary1_.Add(new DataPack(parts_));
				//最初はフォーカスをパーツ側へ向ける
				focus_= 0;
				select_ = 1;
				if (car_.state_==5) {
					noEquip = true;
				}
			}
			if (noEquip==false) {
				//装備種別IDを取得
				int[] categories=car_.GetEquipCategory();
				//所有物リストを取得
				store_.Sort();
				//カテゴリが一致しているか探す
				int category=categories[arg1_];
				int stocksCount=store_.stock_.Count;
				for (int i=0; i < stocksCount; i++) {
					PartsData partsData=null;
					DataPack pack=null;
					pack=store_.stock_ [i];
					if (pack.type_!=1) {
						continue;
					}
					Parts parts=pack.Get<Parts>();
					if (parts!=null) {
						partsData = parts.GetData ();
					}
					int part_category=partsData.GetPartsType().id_;
					//装備スロットから指定されたカテゴリと一致しているか
					if (category != -1 && part_category != category) {
						continue;
					}
					//未装備枠を呼んだ場合は、addableフラグとprivateフラグでチェックを入れる
					if (category==-1 && apdat_.partsTypeData_[part_category].Check(8)==false) {
						continue;
					}
					if (category==-1 && apdat_.partsTypeData_[part_category].Check(16)) {
						continue;
					}
					pack=new DataPack(pack);
					//未装備欄を呼んだ場合は、重複装備されているパーツを視覚的に区別しておく
					if (category==-1) {
						bool flag=false;
						// For free slots, parts that clash with another fitted slot are marked
						// with SetOption(0). Type 10 clashes on the same part data, other types on
						// the same part type.
						if (part_category==10) {
							for (int j=0; j < car_.parts_.Length; j++) {
								if (j!=arg1_ && car_.parts_ [j]!=null && car_.parts_ [j].GetData()==parts.GetData()) {
									flag=true;
								}
							}
						} else {
							for (int j=0; j < car_.parts_.Length; j++) {
								if (j != arg1_ && car_.parts_ [j] != null && car_.parts_ [j].GetPartsType() == parts.GetPartsType()) {
									flag=true;
								}
							}
						}
						if (flag) {
							pack.SetOption(0);
						}
					}
					ary1_.Add(pack);
				}
				//比較対象の適正順で並べ替える
				if (parts_!=null) {
					int[] score=new int[ary1_.Size()];
					for (int j=0; j < score.Length; j++) {
						DataPack pack=(DataPack)ary1_.ElementAt(j);
						score [j] = j;
						// Scores put the unequip slot and the new part first, then same-model
						// parts, then same-type parts. Adding j keeps the list order within each
						// group. For example, a same-model part at 5 scores -29995 and an
						// unrelated part at 3 scores 3.
						if (j==0) {
							score[j] -= 50000;
						} else if (j == 1) {
							score [j] -= 40000;
						} else if (pack != null && pack.Get<Parts> ().GetPartsType () == parts_.GetPartsType ()) {
							if (pack.Get<Parts> ().modelId_ == parts_.modelId_) {
								score[j] -= 30000;
							} else {
								score[j] -= 20000;
							}
						}
					}
					ArrayUtil.Sort<int>(score,null,delegate(int x, int y) {
						// The swap callback swaps ary1_ at the same time as score, so that the two
						// stay aligned.
						ArrayUtil.Change(score, x, y);
						ArrayUtil.Change(ary1_, x, y);
					});
				}
				apdat_.EndEvent(213);
			}
		}
		
		void TYPE_HEAD_SELECT_Init()
		{
			swipeBox_=new SwipeBox();
			// list1_ must already be filled, since its length sets the swipe box item count.
			swipeBox_.Init(TYPE_RESEARCH_GROUP, 50, list1_.Length, 15, true);
			swipeBox_.SetSelect(select_);
			swipeBox_.decideDelayFrame_ = 1;
		}
		
		//短縮パーツ製造
		void TYPE_COMPOSE_EXECUTE_Init()
		{
			//eventリソース読み込み
			this.resEvents_=new ResourceManager[6];
			//演出を読み込む
			this.eventIds_=new int[]{2};
			//演出を読み込む
			this.SetEvent(0);
			//タッチ対象の使用パーツを寄せる
			java.util.Vector vector=new java.util.Vector();
			// Null material slots are dropped, so the indices below count only real materials.
			for (int i=0; i < ary1_.Size(); i++) {
				DataPack pack=(DataPack)ary1_.ElementAt(i);
				if (pack!=null) {
					vector.Add(pack);
				}
			}
			ary1_=vector;
			//オブジェクトマネージャを宣言
			objMan_=new MyObjectManager();
			//メインデータを追加
			MyObject myObject=objMan_.Add(0, 0, 120, 0, 0);
			if (car_!=null) {
				myObject.data=new DataPack(car_);
			} else {
				myObject.data=new DataPack(parts_);
			}
			//素材のパーツを追加
			for (int i = 0; i < ary1_.Size(); i++) {
				myObject=objMan_.Add(1, i, 0, 0, 0, 20);
				myObject.data=(DataPack)ary1_.ElementAt(i);
				// Materials fan out 33 units apart around 0. For example, three materials sit at
				// -33, 0 and 33, and each one starts i frames later.
				myObject.angle=-((vector.Size() - 1) * 33) / 2 + i * 33;
				myObject.count=-(i * 1);
			}
			myObject=objMan_.Add(3, 0, 0, 0, 0, 5);
			//クリティカルを算出
			value1_=((main.Util.Random(8)==0)?1:0);
			//製造経験値を算出
			list1_=new int[4];
			for (int i = 0; i < ary1_.Size(); i++) {
				DataPack pack=(DataPack)ary1_.ElementAt(i);
				list1_[0] += apdat_.GetComposeExp(car_, parts_, pack);
			}
			//必要経験値、製造後総経験値、レベルを算出
			if (value1_==1) {
				list1_[0] = list1_[0] * 2;
			}
			list1_[1] = list1_[0];
			list1_[2] = ((car_!=null) ? car_.level_: parts_.level_);
			// Rows are filled with the car's 28 spec values or with the part's 27 performance
			// values.
			if (car_!=null) {
				qlist1_=new int[28][];
				for (int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i]=new int[10];
					qlist1_[i][0] = car_.GetSpeck(i, true, true);
				}
			} else {
				qlist1_ = new int[27][];
				for (int i = 0; i < qlist1_.Length; i++) {
					qlist1_[i] = new int[10];
					qlist1_[i][0] = parts_.GetPerformance(i);
				}
			}
			//レベルアップしたら発光
			if (list1_[3] > 0) {
				value2_ = 1;
			}
		}
		/// <summary>
		/// Registers the target so it cannot be used as its own material. For a car it builds tabs_
		/// as -1 for the car itself plus each part slot that can be composed, and a swipe box
		/// showing their icons.
		/// </summary>
		void TYPE_COMPOSE_MATERIAL_Init()
		{
			//データを所有数が多いものから並び替える
			store_.Sort();
			//自分を素材に使わせない為に事前登録する
			if (car_!=null) {
				SetComposeTarget(new DataPack(car_));
			} else {
				SetComposeTarget(new DataPack(parts_));
			}
			//スクローラーでパーツ装備状態を表示したいので、パーツ装着スロットIDを事前に取得しておく
			tabs_=new int[]{ -1 };
			if (car_!=null) {
				java.util.Vector vector=new java.util.Vector();
				vector.Add(new java.lang.JInteger(-1));
				for (int i=0; i < car_.parts_.Length; i++) {
					if (car_.parts_ [i]!=null && car_.parts_ [i].IsCompose()) {
						vector.Add(new java.lang.JInteger(i));
					}
				}
				tabs_=main.Util.IntegerVectorToIntAry(vector);
			}
			if (car_!=null) {
				swipeBox_ = new SwipeBox ();
				swipeBox_.Init (30, 16, tabs_.Length, 4, true);
				swipeBox_.singleTouch_ = true;
				swipeBox_.focusLight_ = false;
				swipeBox_.focusScale_ = false;
				swipeBox_.SetSpace(0, 30, 0, 0);
				swipeBox_.SetItemSpace(0, 30, 0, 0);
				swipeBox_.SetRender(delegate (Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item) {
					int realX = x + item.Width / 2 - 8;
					int realY = y + item.Height / 2 - 8;
					bool focus = item.Index == page_;
					if (focus) {
						apdat_.resCom_.DrawSebAnchor(g, realX + 8, realY - 2, 112, focus ? 1 : 0, 2);
					}
					int realX2 = realX;
					int realY2 = realY;
					if (focus) {
						if (frame2_ == 1) {
							realY2 -= 2;
						}
						if (frame2_ == 2) {
							realY2--;
						}
					}
					if (tabs_ [item.Index] == -1) {
						apdat_.DrawIcon (g, realX2 + 1, realY2 + 1, car_, true);
					} else {
						apdat_.DrawIcon (g, realX2 + 1, realY2 + 1, car_.parts_ [tabs_ [item.Index]], true, true, 50);
					}
				});
			}
		}
	}

}
