/*
 * Per-frame update handlers for several SubForm modes: the setup slot-and-gauge sequence, group
 * member info, layoff, scripted events, the two-step car development picker, talk text, the save
 * menu, team info and three menus. Most paths return true to keep the form on screen; the others
 * return the result of a push or pop on the form stack. A child form is usually kept in dialog_
 * before it is pushed, and the next update after it closes reads its result_ or type_ and then
 * sets dialog_ to null. Fields such as page_, frame_, select_, list1_ and value1_ are shared, and
 * their meaning depends on which handler owns the form.
 */
using System;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.util;

namespace form{
	public partial class SubForm : MyFormBase, java.lang.JRunnable {



		/// <summary>
		/// タイプ=TYPE_SETUP
		/// セットアップ中の更新処理です。
		/// </summary>
		private bool TYPE_SETUP_Update(){
			// The driver's aura fields decide whether the bonus step at page 0 and the hit key are
			// active.
			data.Character chara = human_.driver_;


			// ゲージ制御
			carSetup_[2]=carSetup_[4];
			// carSetup_[0] drops by the current rate in [2], copied from [4], and [10] drops by
			// [11]; [3] counts every update and drives the reel acceleration further down.
			carSetup_[0]-=carSetup_[2];
			carSetup_[10]-=carSetup_[11];
			carSetup_[3]++;
			// On the result page [11] is scaled by TYPE_GIFT percent; before that, once [0] has
			// fallen more than 40 below [10], [11] closes half its gap to [2] each frame, e.g.
			// [2]=10 and [11]=4 add 3, then 1.
			if(page_==4 && frame_>=20){
				carSetup_[11]=carSetup_[11]*TYPE_GIFT/100;
			}else if(carSetup_[0]-carSetup_[10]<-40 && carSetup_[11]<carSetup_[2]){
				carSetup_[11]+=main.AppData.ClampMin((carSetup_[2]-carSetup_[11])/2,1);
			}

			// リニアゲージ
			if(carSetup_[5]>0){
				// The move is eased in two halves meeting at the midpoint value t0; e.g. [6]=0,
				// [7]=-20, [8]=15 gives t1=7 and t0=-10, so steps 1 to 6 ease toward -10 and later
				// steps toward -20.
				int t1=carSetup_[8]/2;
				
				int t0=carSetup_[6]+(carSetup_[7]-carSetup_[6])/2;
				if(carSetup_[5]<t1){
					carSetup_[1]=kairo.unity.graph.Graph.Easing(carSetup_[6],t0,t1,carSetup_[5],-80);
				}else if(carSetup_[5]>=t1){
					carSetup_[1]=kairo.unity.graph.Graph.Easing(t0,carSetup_[7],carSetup_[8]-t1,carSetup_[5]-t1,TYPE_COMPOSE_EXECUTE);
				}
				carSetup_[5]++;
				// Resetting [5] to 0 ends the move, which lets the idle branch below start a new
				// one.
				if(carSetup_[5]>carSetup_[8]){
					carSetup_[5]=0;
				}
			}else if(carSetup_[3]>10 && main.Util.Random(20)==0){
				while(true){
					int t1=main.Util.Random(50)-25;
					// Targets closer than 10 to the current needle are redrawn, so every move is
					// visible.
					if(System.Math.Abs(t1-carSetup_[1])<10){
						continue;
					}
					carSetup_[6]=carSetup_[1];
					carSetup_[7]=t1;
					carSetup_[5]=1;
					// Duration grows with distance: from 0 to -20 lasts 5+20/2=15 steps.
					carSetup_[8]=5+System.Math.Abs(carSetup_[7]-carSetup_[6])/2;
					break;
				}
			}



			
			// 進行
			frame_++;
			// Each page waits 10 frames, page 0 waits TYPE_OFFER more, before its reel is told to
			// stop.
			int t2=10;
			if(page_==0){
				t2+=TYPE_OFFER;
			}
			if(page_<4 && frame_>t2){
				if(page_<qlist3_.Length){
					// State 1 asks the reel on this page to insert its target value; pages beyond
					// the reel count only advance.
					qlist3_[page_][1]=1;
				}

				bool t3=true;
				// Page 3 moves to the result page only after every reel has reached at least state
				// 2, meaning its target has been inserted.
				if(page_==3){
					for(int j=0;j<qlist3_.Length;j++){
						if(qlist3_[j][1]<=1){
							t3=false;
						}
					}
				}
				if(t3){
					page_++;
					frame_=0;
				}
			}



			// Fires when page 0 reaches frame 15, which the hit below reaches two updates after
			// setting frame 13, and adds the bonus in list5_ to each value and its decoy range.
			if(chara.useAuraType_==2 && page_==0 && frame_==15){
				for(int j=0;j<list1_.Length;j++){
					list1_[j]+=list5_[j];
					qlist1_[j][0]+=list5_[j];
					qlist1_[j][1]+=list5_[j];
				}
			}

			// ヒット
			if(chara.auraLevel_!=-1){
				// The hit key is accepted only until frame 10 of page 3.
				if(page_ < 3 || (page_==3 && frame_ < 10)){
					if(canvas_.CheckKeyPulse(0x02000000)){

						apdat_.PlaySe(TYPE_RESEARCH_GROUP);
						main.AppData.Vibrator(50);

						// Rewinds the sequence: page 0, all reels back to state 0, and a faster
						// gauge through carSetup_[4].
						page_=0;
						frame_=13;
						chara.UseAura(2);

						for(int j=0;j<qlist3_.Length;j++){
							qlist3_[j][1]=0;
						}
						
						carSetup_[4]+=5;


						data.EntryData t4=apdat_.entryData_[apdat_.save_.ints[24]];
						data.Character t5=human_.driver_;
						game.Car t6=human_.car_;
						
						// t8 is the bonus size for the driver's aura level; row t9[level] gives a
						// percentage per stat.
						int t8=data.Character.AURAPARAM[t5.useAuraLevel_][4];
						int[][] t9={
							new int[]{100, TYPE_SALE_CAR, 25},
							new int[]{100, TYPE_OFFER, 30},
							new int[]{100, TYPE_SPONSOR_PAY, TYPE_TUNE_PARTS},
							new int[]{100, TYPE_TUNEUPD_MACHINE, TYPE_TRAINING},
							new int[]{100, TYPE_DUMMY5, TYPE_RESEARCH_GROUP},
						};
						int[] t10=new int[list1_.Length];
						// Each percentage goes to a random stat slot, redrawing while the slot is
						// already filled; e.g. t8=20 with a row entry of 25 puts 20*25/100=5 in
						// one slot.
						for(int j=0;j<t10.Length;j++){
							int t11=main.Util.Random(t10.Length);
							while(t10[t11]!=0){
								t11=main.Util.Random(t10.Length);
							}
							t10[t11]=t8*t9[t5.useAuraLevel_][j]/100;
						}
						for(int j=0;j<list1_.Length;j++){
							list5_[j]=t10[j];
						}
						DecideSetupSpeck();

						// The car's drive bonuses and the preliminary result are recomputed from
						// base plus bonus values, so the result page reflects the hit.
						t6.driveBonus_[1]=list1_[0]+list5_[0];
						t6.driveBonus_[2]=list1_[1]+list5_[1];
						t6.driveBonus_[3]=list1_[2]+list5_[2];
						human_.baseMaxRapid_=human_.GetMaxRapid(false);
						result_=apdat_.circuitData_[arg1_].GetPreliminary(t4,0,t6,true,human_);
						result_=RevisePreliminaryTime(t4,result_);
						
						for(int j=0;j<list4_.Length;j++){
							list4_[j]=0;
						}
					}
				}
			}
			// Skips the remaining wait on pages 0 to 2 and marks that page's reel to stop at once.
			if(page_<3 && canvas_.CheckKeyPulse(0x00100000)){//[OK]で次ページ
				qlist3_[page_][1]=1;
				page_++;
				frame_=0;
			}


			// 演出更新
			for(int j=0;j<qlist2_.Length;j++){
				// Reel speed eases from 0 to 50 over the first 20 counts of carSetup_[3], so reels
				// accelerate after a start or hit.
				int t12=kairo.unity.graph.Graph.Easing(0,50,20,carSetup_[3], 0);
				// State 3 marks a stopped reel, which no longer scrolls or refills.
				if(qlist3_[j][1]>=3){
					continue;
				}
				qlist3_[j][0]+=t12;
				// qlist3_[j][0] is scroll progress in percent; each full 100 shifts the reel by
				// one cell and empties the last cell with -1.
				if(qlist3_[j][0]>=100){
					qlist3_[j][0]%=100;
					for(int i=0;i<qlist2_[j].Length-1;i++){
						qlist2_[j][i]=qlist2_[j][i+1];
					}
					qlist2_[j][qlist2_[j].Length-1]=-1;

					// A reel in state 2 stops when its target value reaches cell 1.
					if(qlist3_[j][1]==2 && qlist2_[j][1]==list1_[j]){
						qlist3_[j][0 ]=0;
						qlist3_[j][1]=3;
						apdat_.PlaySe(TYPE_RACE_MACHINE);
					}
				}

				for(int i=0;i<qlist2_[j].Length;i++){
					if(qlist2_[j][i]!=-1){
						continue;
					}
					// In state 1 the target is inserted exactly once and the reel moves to state
					// 2; other empty cells get decoys.
					if(qlist3_[j][1]==1){//[1]は事前に出す
						qlist2_[j][i]=list1_[j];
						qlist3_[j][1]=2;
					}else{//事前ではないなら..
						int t6=qlist1_[j][0];
						int t7=qlist1_[j][1]-qlist1_[j][0];
						
						{
							// A decoy range narrower than 5 is replaced by a window around the
							// target: target 30 starts at 28 to 30 and spans 5.
							if(t7<5){
								t6= list1_[j]- 2 + main.Util.Random(3);
								t7= 5;
							}else{
								// A wider range is widened on both sides, never lowering the start
								// below 0.
								int t3=main.AppData.ClampMin(t7/5,10);
								if(t6<t3){t3=t6;}
								t6-=t3;
								t7+=t3;
							}
						}
						int t8=t6+main.Util.Random(t7);
						// Decoys below half the target are raised by half the target: with target
						// 40, a draw of 15 becomes 35.
						if(t8<list1_[j]/2){
							t8+=list1_[j]/2;
						}
						qlist2_[j][i]=t8;
					}
				}
			}



			// 結果画面へ移行した際の更新
			if(page_ == 4 && frame_ == 20){
				
				chara.useAuraType_=-1;
				
				carSetup_[9]=carSetup_[1];
				int t8=200;
				if(mode_==0){
					t8=100;
				}else if(mode_==1){
					t8=TYPE_RIVALRACE_RESULT;
				}else if(mode_==2){
					t8=TYPE_LT_001;
				}else if(mode_==3){
					t8=200;
				}
				
				carSetup_[4]=carSetup_[4]*t8/100;
			}

			// 結果画面から次シーンへのタイミングの処理
			if(page_ == 4 && frame_ > 20 && canvas_.CheckKeyPulse(0x00100000)){

				// Saved per-stat records only ever rise to the new values.
				for(int i=0;i<list1_.Length;i++){
					if(apdat_.save_.ints[(TYPE_LEVELUP+i)]<list1_[i]){
						apdat_.save_.ints[(TYPE_LEVELUP+i)]=list1_[i];
					}
				}

				human_.ResetCornerSpeed();
				human_.SetTargetSection(1);

				return base.Pop();
			}

			return true;
		}

		/// <summary>
		/// タイプ=TYPE_GROUPINFO
		/// メンバー情報を表示中の処理です。
		/// </summary>
		private bool TYPE_GROUPINFO_Update(){
			game.Group tg=apdat_.groups_[value1_];
			// dialog_ is the child form that has just closed.
			if(dialog_!=null){
				// A confirmed training or repair also closes this info form.
				if(dialog_.type_==TYPE_TRAINING || dialog_.type_==TYPE_REPAIR_CAR){
					if(dialog_.result_ == 0){
						return base.Pop();
					}
				}else if(dialog_.dialogId_==104){
					if(dialog_.result_ == 0){
						GroupWorkDecideSkip(tg);
					}
				}else if(dialog_.dialogId_==109){
					if(dialog_.result_ == 0){
						GroupWorkDecideCancel(tg);
					}
				}else{
					// Any other child may have changed membership, so the row list is rebuilt: the
					// driver or -1 for an empty seat, the mechanics, and -2 as an extra slot while
					// below the mechanic maximum.
					java.util.Vector tary=new java.util.Vector();
					if(tg.driver_==-1){
						tary.AddElement(new java.lang.JInteger(-1));
					}else{
						tary.AddElement(new java.lang.JInteger(tg.driver_));
					}
					for(int i=0;i<tg.mechanic_.Size();i++){
						tary.AddElement(tg.mechanic_.ElementAt(i));
					}
					if(tg.mechanic_.Size() < apdat_.GetMechanicMax()){
						tary.AddElement(new java.lang.JInteger(-2));
					}
					list1_=apdat_.IntegerVectorToIntAry(tary);
					// Cursor rows are one more than the member list, so select_ stays within
					// 0..list1_.Length.
					select_=main.AppData.ClampMax(select_,1+list1_.Length-1);
				}
				dialog_=null;
			}
			

			int t1=1+list1_.Length;
			frame_++;

			// カーソル座標更新
			bool t2=false;
			if(canvas_.CheckKeyRepeat(1<<17)){
				// Both keys wrap: with 3 members t1 is 4, and moving back from row 0 lands on row
				// 3.
				select_=(select_-1+t1)%t1;
				t2=true;
			}else if(canvas_.CheckKeyRepeat(1<<19)){
				select_=(select_+1+t1)%t1;
				t2=true;
			}

			// カーソル座標変更時、スクロールオフセットをリセット
			if(t2){
				// scrollValue_ chooses between the seat view for row 0 and the scrolling list for
				// other rows, used below.
				if(select_==0){
					scrollValue_=0;
				}else{
					scrollValue_=1;
				}
			}





			// ページャ
			int t3,t4;
			// The pager walks groups through value1_ in TYPE_GROUPINFO, list1_ through page_ in
			// type 50, and groups through page_ otherwise.
			if(type_==TYPE_GROUPINFO){ // 通常時
				t3=apdat_.groups_.Length;
				t4=value1_;
			}else if(type_==50){
				t3=list1_.Length;
				t4=page_;
			}else{
				t3=apdat_.groups_.Length;
				t4=page_;
			}
			if(canvas_.CheckKeyRepeat(1<<16)){
				t4=(t4-1+t3)%t3;
			}
			if(canvas_.CheckKeyRepeat(1<<18)){
				t4=(t4+1+t3)%t3;
			}

			if(type_==TYPE_GROUPINFO){
				// Changing group rebuilds the rows the same way as above and puts the cursor on
				// the first member.
				if(value1_ != t4){
					value1_=t4;
					tg=apdat_.groups_[value1_];
					java.util.Vector tary=new java.util.Vector();
					if(tg.driver_==-1){
						tary.AddElement(new java.lang.JInteger(-1));
					}else{
						tary.AddElement(new java.lang.JInteger(tg.driver_));
					}
					for(int i=0;i<tg.mechanic_.Size();i++){
						tary.AddElement(tg.mechanic_.ElementAt(i));
					}
					if(tg.mechanic_.Size() < apdat_.GetMechanicMax()){
						tary.AddElement(new java.lang.JInteger(-2));
					}
					list1_=apdat_.IntegerVectorToIntAry(tary);
					select_=1;
				}
			}else{
				page_=t4;
			}





			// 通常時
			if(scrollValue_ == 0){

				// チームメンバー
				if(canvas_.CheckKeyPulse(0x00100000)){//決定
					// While the group's mecWork_ is 2, 4, 6 or 7, the two commands chosen by
					// value3_ become skip and cancel of that work.
					if(tg.mecWork_ == 2 || tg.mecWork_ == 4 || 
						tg.mecWork_ == 6 || tg.mecWork_ == 7){
						
						if(value3_ == 0){
							return GroupWorkSelectSkip(tg);
						}else if(value3_ == 1){
							return GroupWorkSelectCancel(tg);
						}
					}else{
						if(value3_ == 0){
							if(tg.driver_ == -1){
								
								return base.Push(MakeDialog(MyFormBase.LT("訓練可能なメンバーがいません")));

							}else{
								// Training starts with the group's first member and needs the
								// group id to return to.
								dialog_=new SubForm(TYPE_TRAINING);
								dialog_.chara_=tg.GetMembers()[0];
								dialog_.value1_=tg.id_;
								return base.Push(dialog_);
							}
						}else if(value3_ == 1){
							// Repair checks run in order: any member, any repairable car, then
							// whether the group is already busy.
							if(tg.GetMemberNum() == 0){
								return base.Push(MakeDialog(MyFormBase.LT("所属している人がいません")));
							}else if(apdat_.GetRepairCars()==0){
								return base.Push(MakeDialog(MyFormBase.LT("修理可能な車がありません")));
							}else if(tg.CheckWorkOccupy()){
								return base.Push(MakeDialog(MyFormBase.LT("他の作業を行っています")));
							}else{
								dialog_=new SubForm(TYPE_REPAIR_CAR);
								dialog_.arg1_= tg.id_;
								return base.Push(dialog_);
							}
						}
					}
				}else if(apdat_.IsPushSoftLabel(3)){//メニュー
					return base.Pop();
				}else if(canvas_.CheckKeyPulse(0x02000000)){//ソフトL
					// シートが選択されていたら...
					int t5=-1;
					if(select3_==0){
						t5=tg.driver_;
					}else if(select3_-1 < tg.mechanic_.Size()){
						t5=((java.lang.JInteger)tg.mechanic_.ElementAt(select3_-1)).IntValue();
					}
					if(t5!=-1){
					// The member browser gets every filled seat and opens on the selected person.
					System.Collections.Generic.List<int> t6=new System.Collections.Generic.List<int>();
						if(tg.driver_!=-1){
							t6.Add(tg.driver_);
						}
						for(int i=0;i<tg.mechanic_.Size();i++){
							int t7=((java.lang.JInteger)tg.mechanic_.ElementAt(i)).IntValue();
							if(t7==-1){continue;}
							t6.Add(t7);
						}
						SubForm t8=new SubForm(TYPE_MEMBER);
						t8.list1_=t6.ToArray();
						for(int i=0;i<t8.list1_.Length;i++){
							if(t8.list1_[i]==t5){
								t8.page_=i;
								break;
							}
						}
						return base.Push(t8);
					}else{
						// An empty seat opens the offer list for that seat kind.
						dialog_=new SubForm(TYPE_OFFERLIST);
						dialog_.value1_=value1_;
						if(select3_==0){
							dialog_.arg1_=1;//arg1_ ドライバーorメカ
						}else{
							dialog_.arg1_=2;
						}
						dialog_.arg3_=1;
						return base.Push(dialog_);
					}
				}
			}else{ // スクロールリスト

				if(canvas_.CheckKeyPulse(0x00100000)){//決定
					// Row 0 is not in list1_, so list row r maps to list1_[r-1].
					int t5=select_-1;
					int t6=list1_[t5];
					// Placeholder rows -1 and -2 open the offer list for a driver or a mechanic.
					if(t6 == -1 || t6 == -2){
						dialog_=new SubForm(TYPE_OFFERLIST);
						dialog_.value1_=value1_;
						if(t6 == -1){
							dialog_.arg1_=1;//arg1_ ドライバーorメカ
						}else{
							dialog_.arg1_=2;
						}
						dialog_.arg3_=1;
						return base.Push(dialog_);
					}
					java.util.Vector t7=new java.util.Vector();
					// Placeholders are left out of the browser list, and page_ is set to the
					// chosen id's position.
					for(int i=0;i<list1_.Length;i++){
						if(list1_[i] >= 0){
							t7.AddElement(new java.lang.JInteger(list1_[i]));
						}
					}
					SubForm t8=new SubForm(TYPE_MEMBER);
					t8.list1_=apdat_.IntegerVectorToIntAry(t7);
					for(t5=0;t5<t8.list1_.Length;t5++){
						if(t8.list1_[t5]==t6){
							t8.page_=t5;
						}
					}
					return base.Push(t8);
				}else if(apdat_.IsPushSoftLabel(3)){//メニュー
					return base.Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// タイプ=TYPE_LAYOFF
		/// 解雇処理の更新です。
		/// </summary>
		private bool TYPE_LAYOFF_Update(){
			if(dialog_!=null){
				if(dialog_.result_==0){
					// Without chara_ the form lays off people; with chara_ set, a confirmed choice
					// is returned in result_ instead.
					if(chara_ == null){
						int t0=list1_[page_];
						// 解雇処理
						Layoff(apdat_.characters_[t0]);
						
						// リストを再生成
						java.util.Vector t1=new java.util.Vector();
						for(int i=0;i<list1_.Length;i++){
							if(list1_[i]!=t0){
								t1.AddElement(new java.lang.JInteger(list1_[i]));
							}
						}
						list1_=apdat_.IntegerVectorToIntAry(t1);
						// The list is rebuilt without the laid-off id and page_ is kept in range;
						// an empty list closes the form.
						page_=main.AppData.ClampMax(page_,list1_.Length-1);
						if(list1_.Length == 0){
							return base.Pop();
						}
					}else{
						result_=list1_[page_];
						return base.Pop();
					}
				}
				dialog_=null;
			}
			if(canvas_.CheckKeyRepeat(1<<16)){
				page_=(page_-1+list1_.Length)%list1_.Length;
			}else if(canvas_.CheckKeyRepeat(1<<18)){
				page_=(page_+1+list1_.Length)%list1_.Length;
			}
			if(canvas_.CheckKeyPulse(0x00100000)){
				data.Character t1=apdat_.characters_[list1_[page_]];
				game.Group t2=apdat_.groups_[t1.GetGroup()];
				// The last member of a busy group is not laid off while arg1_ is 0; event 264 gets
				// the name and a work label joined by a tab.
				if(t2.GetMemberNum()==1 && t2.CheckWorkOccupy() && arg1_ == 0){ // その人が1人かつ作業中なら...
					string t3=string.Empty;
					if(t2.mecWork_ == 1){
						t3=MyFormBase.LT("マシンの開発");
					}else if(t2.mecWork_ == 2){
						t3=MyFormBase.LT("研究");
					}else if(t2.mecWork_ == 4){
						t3=MyFormBase.LT("車種の改良");
					}else if(t2.mecWork_ == 5){
						t3=MyFormBase.LT("パーツの改良");
					}else if(t2.mecWork_ == 6){
						t3=MyFormBase.LT("マシンの解析");
					}else if(t2.mecWork_ == 7){
						t3=MyFormBase.LT("進化");
					}
					//作業中のダイアログ開く
					apdat_.ExecEvent(264, t1.name_+"\t"+t3,null);
				}else{
					dialog_=MakeDialog(
						MyFormBase.LT("<0>さんを\n解雇しますか",t1.name_),
						BUTTONSTR_HAI_IIE,1);
					return base.Push(dialog_);
				}
			}else if(apdat_.IsPushSoftLabel(3)){
				return base.Pop();
			}else if(canvas_.CheckKeyPulse(0x02000000)){
				// Opens skill info for the person on the current page.
				SubForm t1=new SubForm(TYPE_SKILL_INFO);
				t1.chara_=apdat_.characters_[list1_[page_]];
				return base.Push(t1);
			}
			return true;
		}




		/// <summary>
		/// タイプ=TYPE_EVENT
		/// イベントの更新処理です。
		/// </summary>
		private bool TYPE_EVENT_Update(){
			if(Config.DEBUG_CMD){
				// Debug builds jump straight to frame 17 while the debug key is held.
				if(canvas_.CheckKeyState(0x00000040)){
					frame_=17;
				}
			}
			
			// Input is ignored before frame 17; after it, each press advances page_ through
			// eventIds_.
			if(frame_ >= 17){
				apdat_.resCom_.seb[4].Frame();
				if(canvas_.CheckKeyPulse(0x00100000) || 
				   (Config.DEBUG_CMD && canvas_.CheckKeyState(0x00000040))
				){
					page_++;
					if(page_ < eventIds_.Length){
						try{
							SetEvent(page_);
						}catch(System.Exception e){
							if(Config.PRINT){ Log.Info(e); }
							return base.Pop();
						}
					}else{
						return base.Pop();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// タイプ=SUBFORM_TYPE_CREATE_CAR
		/// マシン開発設定
		/// </summary>
		private bool TYPE_CREATE_CAR_Update(){
			// mode_ 0 picks a car kit from dataTable_[0] and mode 1 a drive from dataTable_[1];
			// list1_[mode] holds each selection.
			game.CarKit t0=dataTable_[0].List[list1_[0]].Get<game.CarKit>();
			data.CarData t1=dataTable_[0].List[list1_[0]].Get<data.CarData>();
			data.DriveData t2=dataTable_[1].List[list1_[1]].Get<data.DriveData>();


			if(dialog_!=null){
				if(dialog_.type_==TYPE_DEVCAR_GROUP || dialog_.type_==TYPE_DESIGNER_SELECT){

					// A returned group or designer choice commits the development with Pop(0),
					// showing event 198 only the first time.
					if(dialog_.result_ != -1){ // それで開発する
						group_=dialog_.group_;
						if(!apdat_.CheckAlreadyEvent(198)){
							apdat_.ExecEvent(198,null,null);
						}
						return Pop(0);
					}else if(arg1_ == 1){
						if(mode_ == 0){
							return base.Pop();
						}
					}
				}
				dialog_=null;
			}




			System.Collections.Generic.List<game.DataPack> t3=dataTable_[mode_].List;

			int t4=-1;
			// A fixed kit counts as decided at once; otherwise input is read only when no mode was
			// just entered.
			if(mode_ == 0 && arg1_ == 1){
				t4=0;
			}else if(!switch1_){
				// The decision is captured in t4 before CancelDecide clears it.
				t4=swipeBox_.GetDecide();
				if(swipeBox_.GetDecide()!=-1){
					list1_[mode_]=swipeBox_.GetDecide();
					swipeBox_.CancelDecide();
				}else if(swipeBox_.GetSelect()!=-1){
					list1_[mode_]=swipeBox_.GetSelect();
				}else if(canvas_.CheckKeyRepeat(1<<16)){
					list1_[mode_]=(list1_[mode_]-1+t3.Count)%t3.Count;
				}else if(canvas_.CheckKeyRepeat(1<<18)){
					list1_[mode_]=(list1_[mode_]+1+t3.Count)%t3.Count;
				}
			}



			bool t5=false;
			if(mode_==0){
				// switch1_ marks a freshly entered mode: this frame only shows its explanation
				// event.
				if(switch1_){
					switch1_=false;
					// 説明
					if(!apdat_.CheckAlreadyEvent(195) && ! apdat_.CheckAlreadyEvent(209)){
						if(dataTable_[0].List.Count==1){
							apdat_.ExecEvent(195,
								MyFormBase.LT(dataTable_[0].List[list1_[0]].GetName()),
								null);
						}else{
							apdat_.ExecEvent(209, null,null);
						}
					}else{
						apdat_.ExecEvent(TYPE_SKILL_INFO,null,null);
					}
				}else if(t4!=-1){
					// The kit cost is checked with no drive (-1); a shortfall shows a message with
					// the cost.
					long t6=apdat_.GetDevelopCarCost(dataTable_[0].List[list1_[0]], -1);
					if(!apdat_.CheckMoney(t6)){
						return Push(
							MyFormBase.LT("お金が足りません"), 0, t6);
					}else if(dataTable_[1].List.Count==1){
						t5=true;
					}else{

						swipeBox_.ResetMarker();

						// Two swipe boxes are kept, one per mode, by swapping swipeBox_ with the
						// one held in object_.
						game.ui.SwipeBox t7=(game.ui.SwipeBox)object_;
						object_=swipeBox_;
						swipeBox_=t7;
						
						// Because the mode 1 branch runs in the same update, the set switch1_
						// makes it show only its explanation.
						mode_=1;
						switch1_=true;
						swipeBox_.SetSelect(list1_[mode_]);
						swipeBox_.SetMarker(list1_[mode_]);
					}
				}else if(apdat_.IsPushSoftLabel(3)){
					return base.Pop();
				}
			}
			if(mode_==1){
				if(switch1_){
					switch1_=false;
					// 説明
					if(!apdat_.CheckAlreadyEvent(196)){
						apdat_.ExecEvent(196, null,null);
					}else if(dataTable_[0].List[list1_[0]].Get<data.CarData>().devcnt_ == 0){
						apdat_.ExecEvent(270,
							MyFormBase.LT(
								dataTable_[0].List[list1_[0]].GetName()),
							null);
					}else{
						apdat_.ExecEvent(TYPE_PARTS_INFO,null,null);
					}
				}else if(t4!=-1){
					// The full cost now includes the chosen drive's id.
					long t6=apdat_.GetDevelopCarCost(
						dataTable_[0].List[list1_[0]], 
						dataTable_[1].List[list1_[1]].Get<data.DriveData>().id_
					);
					if(!apdat_.CheckMoney(t6)){
						return Push(
							MyFormBase.LT("お金が足りません"), 0, t6);
					}else{
						t5=true;
					}
				}else if(apdat_.IsPushSoftLabel(3)){
					if(arg1_ == 1){
						return base.Pop();
					}
					
					// Going back swaps the boxes again; switch1_ stays false, so mode 0 shows no
					// explanation on return.
					swipeBox_.ResetMarker();

					game.ui.SwipeBox t7=(game.ui.SwipeBox)object_;
					object_=swipeBox_;
					swipeBox_=t7;
					mode_=0;
					swipeBox_.SetSelect(list1_[mode_]);
					swipeBox_.SetMarker(list1_[mode_]);
				}
			}
			
			if(t5){
				// 説明
				if(!apdat_.CheckAlreadyEvent(197)){
					apdat_.ExecEvent(197,null,null);
				}else{
					apdat_.ExecEvent(TYPE_MODELCAR_INFO, MyFormBase.LT(dataTable_[0].List[list1_[0]].GetName()),null);
				}
				if(!apdat_.CheckAlreadyEvent(271)){
					int t8=apdat_.groups_[0].GetMainTalkChara();
					if(t8!=-1){
						apdat_.ExecEvent(271, MyFormBase.LT(apdat_.characters_[t8].name_),null);
					}
				}

				// The group picker gets the kit, car data, drive and data pack read at the top of
				// this update.
				dialog_=new SubForm(TYPE_DEVCAR_GROUP);
				dialog_.kit_=t0;
				dialog_.carData_=t1;
				dialog_.drive_=t2;
				dialog_.data_=( dataTable_[0].List[list1_[0]] );
				
				return base.Push(dialog_);
			}
			
			if(apdat_.IsPushSoftLabel(26)){
				// Soft label 26 toggles value1_ between 0 and 1.
				value1_=(value1_+1)%2;
			}

			
			return true;
		}
		/// <summary>
		/// タイプ=TYPE_TALK
		/// 会話の更新処理です。
		/// </summary>
		private bool TYPE_TALK_Update(){
			data.Character t1=apdat_.characters_[humanCharaIndex_];



			textLay_.Frame();
			apdat_.resCom_.seb[4].Frame();
			if(canvas_.CheckKeyPulse(0x00100000) || 
				(Config.DEBUG_CMD && canvas_.CheckKeyState(0x00000040))
			){
				// A press finishes a partly shown line with Flush, or moves to the next line once
				// it has ended.
				if(textLay_.IsEnd()){
					textIdx_++;
					if(textIdx_ < textAry_.Length){
						textLay_.SetText(textAry_[textIdx_]);
					}else{


						// A nextIndex_ of -1 ends the talk.
						if(nextIndex_ == -1){
							return base.Pop();
						}
						string t2=main.AppData.talks_[nextIndex_];
						if(talkArg_!=null){
							t2=apdat_.Replace(t2,talkArg_);
						}
						// A talk entry is tab-separated: speaker index, next entry index, then the
						// lines.
						string[] t3=kairo.unity.util.StringUtil.Split(t2,"\t");
						int t2b=java.lang.JInteger.ParseInt(t3[0]);
						// Speaker -1 means the character in save_.ints[8], the slot
						// TYPE_MEMBER_MENU_Update fills with the laid-off character; if that is
						// also -1, character 0 is used.
						if(t2b == -1){
							t2b=apdat_.save_.ints[8];
						}
						if(t2b == -1){
							t2b=0;
						}
						t1=apdat_.characters_[t2b];
						humanCharaIndex_=t2b;
						nextIndex_=java.lang.JInteger.ParseInt(t3[1]);
						textAry_=new string[t3.Length-2];
						System.Array.Copy(t3, 2, textAry_, 0, t3.Length-2);
						textIdx_=0;
						textLay_.SetText(textAry_[textIdx_]);



					}
				}else{
					textLay_.Flush();
				}
			}
			return true;
		}
		



		/// <summary>
		/// タイプ=TYPE_SAVE_MENU
		/// セーブメニューの更新処理です。
		/// </summary>
		private bool TYPE_SAVE_MENU_Update(){ 
			if(dialog_!=null){
				// result_ was set before the confirmation, so a yes answer closes the menu with
				// it; any other answer keeps the menu open.
				if(dialog_.result_ == 0){
					return base.Pop();
				}
				dialog_=null;
			}

			int[] ret=this.FrameMenu();
			if(ret!=null){
				// Menu index 6 goes back, 7 overwrites and 8 erases; the last two ask for
				// confirmation first.
				int parentI=ret[0];
				if(parentI == 6){ // 戻る
					result_=0;
					return base.Pop();
				}else if(parentI == 7){ // 上書き
					result_=1;
					dialog_=MakeDialog(MyFormBase.LT("今のセーブデータに\n上書きされます")
						,BUTTONSTR_HAI_IIE,1);
					return base.Push(dialog_);
				}else if(parentI == 8){ // 抹消
					result_=2;
					dialog_=MakeDialog(MyFormBase.LT("今のセーブデータは\n消えてしまいます")
						, BUTTONSTR_HAI_IIE, 1);
					return base.Push(dialog_);
				}
			}
			return true;
		}
		
		/// <summary>
		/// タイプ=TYPE_TEAMINFO
		/// チーム情報を表示中の更新処理です。
		/// </summary>
		private bool TYPE_TEAMINFO_Update(){
			if(dialog_!=null){
				// カーデータから戻った後の初期化処理
				if(dialog_.type_ == TYPE_MODELCAR_INFO){
					int carID=dialog_.list1_[dialog_.page_];
					for(int i=0;i<qlist1_.Length;i++){
						for(int j=0;j<qlist1_[i].Length;j++){
							if(carID == qlist1_[i][j]){
								selects_[0]=i;
								selects_[1]=j;
								select_=i;
								break;
							}
						}
					}
					ScrollUpdate(qlist1_.Length,3);
				}
				dialog_=null;
			}
			
			// ページャ
			int t4=4;
			if(canvas_.CheckKeyRepeat(1<<16)){
				page_=(page_-1+t4)%t4;
			}
			if(canvas_.CheckKeyRepeat(1<<18)){
				page_=(page_+1+t4)%t4;
			}
			if(oldPage_!=page_){
				oldPage_=page_;
				select_=0;
				scrollValue_=0;
			}
			

			if(page_==0){
				// 更新要素なし
			
			}else if(page_==1){
				if(canvas_.CheckKeyPulse(0x00100000)){//決定
					int carId=qlist1_[selects_[0]][selects_[1]];
					// Only acquired cars open; the info form gets all acquired cars in grid order,
					// so it can page through them starting at the chosen one.
					if(carId != -1 && apdat_.carData_[carId].acquired_){
						// １　リストをまるっと登録
						System.Collections.Generic.List<int> t1=new System.Collections.Generic.List<int>();
						int t2=-1;
						for(int i=0;i<qlist1_.Length;i++){
							for(int j=0;j<qlist1_[i].Length;j++){
								if(qlist1_[i][j] == -1){continue;}
								data.CarData t3=apdat_.carData_[qlist1_[i][j]];
								if(!t3.acquired_){continue;}
								t1.Add(t3.id_);
								if(carId==t3.id_){
									t2=t1.Count-1;
								}
							}
						}

						dialog_=new SubForm(TYPE_MODELCAR_INFO);
						dialog_.list1_=t1.ToArray();
						dialog_.page_=t2;
						return base.Push(dialog_);
					}
				}
			
			}else if(page_ == 2){
				ScrollControl(list2_.Length,7);
			}else if(page_ == 3){
				ScrollControl(ary2_.Size(),7);
			}
			
			if(apdat_.IsPushSoftLabel(3)){//メニュー
				return base.Pop();
			}
			return true;
		}
		

		/// <summary>
		/// タイプ=TYPE_TALENT_MENU
		/// タレントメニューの更新処理です。
		/// </summary>
		private bool TYPE_TALENT_MENU_Update(){
			int[] ret=this.FrameMenu();
			if(ret!=null){
				// Any choice in this menu closes all menu forms.
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		
		/// <summary>
		/// タイプ=TYPE_MACINE_MENU
		/// マシンメニューの更新処理です。
		/// </summary>
		private bool TYPE_MACINE_MENU_Update(){
			int[] ret=this.FrameMenu();
			if(ret!=null){
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		
		
		/// <summary>
		/// タイプ=TYPE_MEMBER_MENU
		/// メンバーメニューの更新処理です。
		/// </summary>
		private bool TYPE_MEMBER_MENU_Update(){
			// The only child here is the layoff confirmation; whatever the answer, the menu
			// closes.
			if(dialog_!=null){ // 解雇
				if(dialog_.result_ == 0){
					int t1=apdat_.characters_[ value1_ ].GetGroup();
					if(t1!=-1){
						// Only a character in a group is laid off, and their index is stored in
						// save_.ints[8] before event TYPE_LICENSE runs.
						apdat_.groups_[t1].Layoff(apdat_.characters_[ value1_ ]);
						apdat_.save_.ints[8]=value1_;
						apdat_.ExecEvent(TYPE_LICENSE, null, null);
						apdat_.ResetRoomObjects(t1);
					}
					result_=0;
				}
				
				return base.Pop();
			}
			
			
			int[] ret=this.FrameMenu();
			if(ret!=null){
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		




	}
}
